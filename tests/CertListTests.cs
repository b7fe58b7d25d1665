/*
 * Checks that CertList deserializes a certlist message into its nested value and certs and
 * serializes back unchanged.
 */
using System.Text.Json;
using eIDGov_LocalServer;
using Xunit;

public class CertListTests
{
    [Fact]
    public void CertList_reads_and_writes_the_message()
    {
        string json = "{\"pkcs11\":1,\"type\":\"certlist\",\"value\":{\"slotDescription\":\"Reader A\",\"pin\":\"1234\","
            + "\"sopin\":\"0A1B2C3D\",\"certs\":[{\"id\":\"01\",\"label\":\"sign\",\"certb64\":\"MIIBCgKCAQEA\"}]}}";

        CertList list = JsonSerializer.Deserialize<CertList>(json);

        Assert.Equal(1, list.pkcs11);
        Assert.Equal("certlist", list.type);
        Assert.Equal("Reader A", list.value.slotDescription);
        Assert.Equal("1234", list.value.pin);
        Assert.Equal("0A1B2C3D", list.value.sopin);
        Cert cert = Assert.Single(list.value.certs);
        Assert.Equal("01", cert.id);
        Assert.Equal("sign", cert.label);
        Assert.Equal("MIIBCgKCAQEA", cert.certb64);
        // The round trip must give back the exact input string, so reordering or renaming
        // CertList's properties breaks this check.
        Assert.Equal(json, JsonSerializer.Serialize(list));
    }
}
