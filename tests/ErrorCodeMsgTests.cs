/*
 * Checks that errCode2Msg formats a code as eight hex digits and picks its message by code range.
 */
using eIDGov_LocalServer;
using Xunit;

public class ErrorCodeMsgTests
{
    [Fact]
    public void errCode2Msg_gives_code_and_message_by_range()
    {
        string msg;
        Assert.Equal("0x000000A0", errorCodeMsg.errCode2Msg(0xA0, out msg));
        Assert.Equal("SO PIN/Key 不正確", msg);

        // -2046790911 is 0x86007301 read as a signed int.
        Assert.Equal("0x86007301", errorCodeMsg.errCode2Msg(-2046790911, out msg));
        Assert.Equal("載入 P11 失敗", msg);

        // Other codes in 0x8600xxxx get the library message, and codes in 0x8000xxxx get the
        // card/P11 message.
        Assert.Equal("0x86001234", errorCodeMsg.errCode2Msg(unchecked((int)0x86001234), out msg));
        Assert.Equal("程式函式庫異常", msg);

        Assert.Equal("0x80001234", errorCodeMsg.errCode2Msg(unchecked((int)0x80001234), out msg));
        Assert.Equal("智慧卡/P11指令異常", msg);

        // A code in no known range, such as 1, gives an empty code and message.
        Assert.Equal("", errorCodeMsg.errCode2Msg(1, out msg));
        Assert.Equal("", msg);
    }
}
