/*
 * Turns a numeric return code into an eight-digit uppercase hex string and a message, returning
 * the string and giving the message through the out parameter. Listed codes get fixed messages,
 * unlisted ones fall back by hex prefix, and codes matching nothing yield empty strings for both.
 */
namespace eIDGov_LocalServer
{
    class errorCodeMsg
    {
        public static string errCode2Msg(int nRc, out string msg)
        {
            // The cast reinterprets the bits, so a negative nRc such as -2046790911 becomes
            // 0x86007301 rather than failing.
            string hex_str = string.Format("0x{0}", ((uint)nRc).ToString("X8"));

            // Matching is on the formatted text, so case labels must be uppercase and eight digits
            // wide; a label like 0x000000a0 could never match.
            switch (hex_str)
            {
                case "0x00000005":
                    msg = "P11 內部處理錯誤";
                    return hex_str;

                case "0x00000006":
                    msg = "P11 內部處理錯誤";
                    return hex_str;

                case "0x00000007":
                    msg = "P11 內部處理錯誤，CKR_ARGUMENTS_BAD";
                    return hex_str;

                case "0x000000A0":
                    msg = "SO PIN/Key 不正確";
                    return hex_str;

                case "0x000000A4":
                    msg = "SO PIN/Key 已鎖住";
                    return hex_str;

                case "0x000000E0":
                    msg = "卡片不正確或卡片沒插好";
                    return hex_str;

                case "0x000000E1":
                    msg = "卡片不正確或未初始化";
                    return hex_str;

                case "0x86007301":
                    msg = "載入 P11 失敗";
                    return hex_str;

                case "0x86008302":
                    msg = "P11 初始化失敗";
                    return hex_str;

                case "0x86008303":
                    msg = "讀卡機名稱與 P11 slotID 不匹配";
                    return hex_str;

                case "0x8600830C":
                    msg = "讀取 P11 TOKEN_INFO 失敗";
                    return hex_str;

                default:
                    // This runs before the broader check, so an unlisted code such as 0x86001234
                    // gets this message rather than the next one.
                    if (hex_str.Substring(0, 4) == "0x86")
                    {
                        msg = "程式函式庫異常";
                        return hex_str;
                    }
                    else if (hex_str.Substring(0, 3) == "0x8")
                    {
                        msg = "智慧卡/P11指令異常";
                        return hex_str;
                    }

                    // Unlisted codes below 0x80000000, such as 0x00000001, leave the switch here.
                    break;
            }

            msg = "";
            return "";
        }
    }
}
