using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

/// <summary>
/// Thin managed layer over the native card library; each public method forwards its arguments
/// unchanged and returns the native result code.
/// </summary>
internal class CardConnection
{
    /// <summary>
    /// All three native entry points load from this one library, which must be found on the DLL
    /// search path at the first call.
    /// </summary>
    private const string NativeLibDLL = "libUnBlockPubCA.dll";

    /// <summary>
    /// C++ native API function for enumerating smart card readers.
    /// </summary>
    /// <param name="pmszReaders">The Char array containing list of readers.</param>
    /// <param name="pcchReaders">The size of the allocated buffer.</param>
    [DllImport(NativeLibDLL, EntryPoint = "CIOP_ListReaders", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
    static extern int CIOP_ListReaders([In, Out] byte[] pmszReaders, [In, Out] ref int pcchReaders);

    /// <summary>
    /// C++ native API function PubCACardUnblockPINwithSAM.
    /// </summary>
    /// <param name="ReaderSAM">The Char array containing SAM reader names</param>
    /// <param name="ReaderUserToken">The Char array containing user token reader names</param>
    /// <param name="SAMPIN">The Char array containing password for SAM card</param>
    /// <param name="SAMPINLength">The length of password for SAM card</param>
    /// <param name="NewPIN">The Char array containing PIN for DSC card</param>
    /// <param name="NewPINLength">The PIN length for DSC card</param>
    /// <returns>0 on success, -1 on failure</returns>
    [DllImport(NativeLibDLL, EntryPoint = "PubCACardUnblockPINwithSAM", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
    static extern int PubCACardUnblockPINwithSAMFn([In] string ReaderSAM, [In] string ReaderUserToken, [In]byte[] SAMPIN, [In]int SAMPINLength, [In]byte[] NewPIN, [In]int NewPINLength);

    /// <summary>
    /// C++ native API function PubCACardUnblockPIN.
    /// </summary>
    /// <param name="ReaderUserToken">The Char array containing user token reader names</param>
    /// <param name="SOPIN">The Char array containing SO PIN</param>
    /// <param name="SOPINLength">The length of SO PIN</param>
    /// <param name="NewPIN">The Char array containing PIN for DSC card</param>
    /// <param name="NewPINLength">The PIN length for DSC card</param>
    /// <returns>0 on success, -1 on failure</returns>
    [DllImport(NativeLibDLL, EntryPoint = "PubCACardUnblockPIN", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
    static extern int PubCACardUnblockPINFn([In] string ReaderUserToken, [In]byte[] SOPIN, [In]int SOPINLength, [In]byte[] NewPIN, [In]int NewPINLength);
    
    /// <summary>
    /// Removes empty strings in the char array.
    /// </summary>
    /// <param name="array">IEnumerable array of strings</param>
    /// <returns>String array without empty strings</returns>
    string[] RemoveEmptyStrings(IEnumerable<string> array)
    {
        // Only exactly empty strings are removed; names of whitespace are kept.
        return array.Where(str => !str.Equals("")).ToArray();
    }
    
    /// <summary>
    /// Converts byte array to string array.
    /// </summary>
    /// <param name="array">byte array</param>
    /// <param name="decoder">Encoding type for encoding array to string</param>
    /// <returns>String after converting byte array to string</returns>
    internal string[] ConvertToStringArray(byte[] array, Encoding decoder)
    {
        // A null buffer gives null rather than an empty array, so callers must check for both.
        if (array == null)
            return null;

        string str = decoder.GetString(array);
        // Splitting a double-null-terminated list leaves empty entries between and after names;
        // these are dropped so only reader names remain.
        return RemoveEmptyStrings(str.Split('\0'));
    }

    /// <summary>
    /// Get Reader name list
    /// </summary>
    /// <returns>On success returns List of reader</returns>
    public IList<string> getReaderList()
    {
        int len = 0;

        // The first call passes a null buffer so the native side only reports the required size
        // into len; its return value is ignored because only len matters here.
        CIOP_ListReaders(null, ref len);

        byte[] readerArray = new byte[len];

        // The second call fills the buffer sized by the first; a reader attached between the two
        // calls could make the list no longer fit, and any nonzero result is reported as null.
        int retVal = CIOP_ListReaders(readerArray, ref len);
        if (retVal != 0)
            return null;

        // The buffer holds UTF-16 names each ended by a null character with an extra null at the
        // end, so decoding as Unicode and splitting on '\0' yields the names plus empty pieces.
        return ConvertToStringArray(readerArray, Encoding.Unicode);
    }

    /// <summary>
    /// Call native function PubCACardUnblockPINwithSAM
    /// </summary>
    /// <param name="ReaderSAM">The Char array containing SAM reader names</param>
    /// <param name="ReaderUserToken">The Char array containing user token reader names</param>
    /// <param name="SAMPIN">The Char array containing password for SAM card</param>
    /// <param name="SAMPINLength">The length of password for SAM card</param>
    /// <param name="NewPIN">The Char array containing PIN for DSC card</param>
    /// <param name="NewPINLength">The PIN length for DSC card</param>
    /// <returns>0 on success, -1 on failure</returns>
    public int PubCACardUnblockPINwithSAM(string ReaderSAM, string ReaderUserToken, byte[] SAMPIN, int SAMPINLength, byte[] NewPIN, int NewPINLength)
    {
        return PubCACardUnblockPINwithSAMFn(ReaderSAM, ReaderUserToken, SAMPIN, SAMPINLength, NewPIN, NewPINLength);
    }

    /// <summary>
    /// Call native function PubCACardUnblockPIN
    /// </summary>
    /// <param name="ReaderUserToken">The Char array containing user token reader names</param>
    /// <param name="SOPIN">The Char array containing SO PIN</param>
    /// <param name="SOPINLength">The length of SO PIN</param>
    /// <param name="NewPIN">The Char array containing PIN for DSC card</param>
    /// <param name="NewPINLength">The PIN length for DSC card</param>
    /// <returns>0 on success, -1 on failure</returns>
    public int PubCACardUnblockPIN(string ReaderUserToken, byte[] SOPIN, int SOPINLength, byte[] NewPIN, int NewPINLength)
    {
        return PubCACardUnblockPINFn(ReaderUserToken, SOPIN, SOPINLength, NewPIN, NewPINLength);
    }
}
