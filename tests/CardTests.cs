/*
 * Tests drive UnblockLib and CardConnection against card files that LayCards writes, one per
 * reader, with the SO PIN on the first line and the PIN on the second. PinOf reads the second line
 * back, so a test can see whether a call changed the PIN. Every test lays out its cards before its
 * first library call.
 */
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

// The tests share the readers folder of the current directory, which the stand-in
// libUnBlockPubCA.dll reads; each lays out its own cards first.
public class CardTests
{
    static void LayCards(params (string reader, string soPin, string pin)[] cards)
    {
        // The delete is recursive, so cards from an earlier test cannot show up in this test's
        // reader list.
        if (Directory.Exists("readers"))
            Directory.Delete("readers", true);
        Directory.CreateDirectory("readers");
        foreach (var card in cards)
            File.WriteAllText(Path.Combine("readers", card.reader), card.soPin + "\n" + card.pin + "\n");
    }

    static string PinOf(string reader)
    {
        return File.ReadAllLines(Path.Combine("readers", reader))[1];
    }

    [Fact]
    public void unblock_sets_the_pin_only_with_the_right_SO_PIN()
    {
        LayCards(("Reader A", "0a1b2c3d", "0000"));
        UnblockLib lib = new UnblockLib();

        // The card was laid with a lowercase SO PIN but is unlocked with uppercase, so the test
        // expects the SO PIN to match regardless of case.
        Assert.Equal(0, lib.unblock("Reader A", "0A1B2C3D", "1234"));
        Assert.Equal("1234", PinOf("Reader A"));
        // A wrong SO PIN returns 0xA0, and the next line checks that the PIN stays 1234.
        Assert.Equal(0xA0, lib.unblock("Reader A", "0A1B2C3E", "5678"));
        Assert.Equal("1234", PinOf("Reader A"));
        // A reader with no card file gives 0xE0, and an empty reader name gives -1.
        Assert.Equal(0xE0, lib.unblock("Reader B", "0A1B2C3D", "5678"));
        Assert.Equal(-1, lib.unblock("", "0A1B2C3D", "5678"));
    }

    [Fact]
    public void getReaderList_gives_the_readers_with_cards()
    {
        LayCards(("Reader A", "0A1B2C3D", "0000"), ("讀卡機 2", "00", "0000"));

        // The names are sorted ordinally before comparing, so the test does not depend on the
        // order of the reader list; the second name checks non-ASCII reader names.
        Assert.Equal(new[] { "Reader A", "讀卡機 2" }, new CardConnection().getReaderList().OrderBy(name => name, System.StringComparer.Ordinal));
    }

    [Fact]
    public void PubCACardUnblockPINwithSAM_sets_the_pin_only_with_the_SAM_PIN()
    {
        LayCards(("SAM", "00", "9999"), ("Reader A", "0A1B2C3D", "0000"));
        CardConnection connection = new CardConnection();
        byte[] newPin = Encoding.UTF8.GetBytes("4321");

        // The SAM card's own PIN (9999) is the one checked, so 9998 returns 0xA0 and the card's
        // PIN stays 0000.
        Assert.Equal(0xA0, connection.PubCACardUnblockPINwithSAM("SAM", "Reader A", Encoding.UTF8.GetBytes("9998"), 4, newPin, newPin.Length));
        Assert.Equal("0000", PinOf("Reader A"));
        Assert.Equal(0, connection.PubCACardUnblockPINwithSAM("SAM", "Reader A", Encoding.UTF8.GetBytes("9999"), 4, newPin, newPin.Length));
        Assert.Equal("4321", PinOf("Reader A"));
    }
}
