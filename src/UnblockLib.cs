/*
 * Unblocks a card PIN by decoding the hex SO PIN to bytes, encoding the new PIN as UTF-8, and
 * passing both with the reader name to the native unblock call, whose result is returned
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class UnblockLib
{
    Dictionary<string, int> readerName;

    public UnblockLib()
    {

    }

    public int unblock(string readerName, string SOPIN, string NewPIN)
    {
        // An empty name returns -1 before any card call.
        if (readerName == "")
            return -1;

        CardConnection cardConnection = new CardConnection();
        byte[] SOPINByteArray = StringToByteArray(SOPIN);
        byte[] NewPINByteArray = System.Text.Encoding.UTF8.GetBytes(NewPIN);
        cardConnection.getReaderList();
        return cardConnection.PubCACardUnblockPIN(readerName, SOPINByteArray, SOPINByteArray.Length, NewPINByteArray, NewPINByteArray.Length);
    }

    /// <summary>
    /// Each two hex digits become one byte, so "0A1F" gives {0x0A, 0x1F}.
    /// </summary>
    private byte[] StringToByteArray(string hex)
    {
        return Enumerable.Range(0, hex.Length)
                         .Where(x => x % 2 == 0)
                         .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                         .ToArray();
    }
}
