using System;
using System.IO;
using System.Text.Json;
using eIDGov_LocalServer;

class Program
{
    /// <summary>
    /// Reads the cert list message that args[0] names and unblocks the PIN of the card in the
    /// reader that it names, with its SO PIN.
    /// </summary>
    static void Main(string[] args)
    {
        CertList certList = JsonSerializer.Deserialize<CertList>(File.ReadAllText(args[0]));
        Value value = certList.value;

        Console.WriteLine(string.Join(", ", new CardConnection().getReaderList()));

        int ret = new UnblockLib().unblock(value.slotDescription, value.sopin, value.pin);
        string msg;
        string code = errorCodeMsg.errCode2Msg(ret, out msg);
        Console.WriteLine("{0} {1} {2}", ret, code, msg);
    }
}
