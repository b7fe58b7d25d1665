/*
 * Plain data types nested three deep: a CertList holds one Value, and that Value holds a list of
 * Cert entries, each made of three strings.
 */
using System.Collections.Generic;

namespace eIDGov_LocalServer
{
    public class Cert
    {
        public string id { get; set; }
        public string label { get; set; }
        public string certb64 { get; set; }
    }

    public class Value
    {
        public string slotDescription { get; set; }
        public string pin { get; set; }
        public string sopin { get; set; }
        /// <summary>
        /// This list is null until it is assigned, so it must be set before certificates are added.
        /// </summary>
        public List<Cert> certs { get; set; }
    }
    public class CertList
    {
        public int pkcs11 { get; set; }
        public string type { get; set; }
        public Value value { get; set; }
   }
}
