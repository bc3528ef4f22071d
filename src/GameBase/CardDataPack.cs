/*
 * Converts a list of strings to and from a byte packet. packageStrList joins the strings, stamps a
 * pack ID into the first byte and appends a digest of those bytes. unpackData reads a first item
 * bracketed by '<' and '>', then splits the rest at carriage-return bytes. Both methods take a
 * source and a destination encoding and hand the text conversion to SysImport.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace GameBase
{
    public class CardDataPack
    {
        /// <summary>
        /// Byte 13 is carriage return, the separator written between values from the second item
        /// on.
        /// </summary>
        private const byte cs_MsgValue_ListSeparator = 13;
        private const byte cs_MsgIDBegin_ListSeparator = 60;    //<
        private const byte cs_MsgIDEnd_ListSeparator = 62;      //>
        
        public static void packageStrList(byte packID, Encoding srcEncoding, Encoding destEncoding, List<string> strList, out byte[] outData, out int outDataLength)
        {
            outDataLength = 0;
            var strCount = strList.Count;
            if (strCount > 0)
            {
                StringBuilder strBuilder = new StringBuilder();
                strBuilder.Append(" "); // add pad字符，为PackageID
                // No separator follows the first string, because unpackData finds the first item
                // by its '<' and '>' bytes instead.
                strBuilder.Append(strList[0]);
                for (int i = 1; i < strCount; i++)
                {
                    strBuilder.Append(strList[i]);
                    if (i != strCount - 1)
                    {
                        strBuilder.Append('\r');
                    }
                }

                string s = strBuilder.ToString();
                outData = SysImport.stringToByteArray(s, srcEncoding, destEncoding);
                // Overwrites the first byte, produced from the pad space, so the ID sits in front
                // of the text.
                outData[0] = packID;

                byte[] md5Bytes;
                // The digest is taken over the bytes after the ID has been stamped, and is
                // appended behind them.
                MD5.getMyMD5StrBin8(outData, outData.Length, out md5Bytes);

                byte[] finalData = new byte[outData.Length + md5Bytes.Length];
                outData.CopyTo(finalData, 0);
                md5Bytes.CopyTo(finalData, outData.Length);
                outData = finalData;
                outDataLength = finalData.Length;
            }
            else
            {
                // An empty list gives an empty array and length 0, with no ID and no digest.
                outData= new byte[0];
            }
        }

        public static bool unpackData(byte[] data, Encoding srcEncoding, Encoding destEncoding, out List<string> outStrList)
        {
            outStrList = new List<string>();
            // Bytes before the first '<' are skipped. Without a '<', or without a '>' after it,
            // the method returns false with an empty list.
            var startIdx = Array.IndexOf<byte>(data, cs_MsgIDBegin_ListSeparator);
            if (startIdx < 0)
            {
                return false;
            }

            var endIdx = Array.IndexOf<byte>(data, cs_MsgIDEnd_ListSeparator, startIdx + 1);
            if (endIdx < 0)
            {
                return false;
            }

            // The first item keeps both brackets: for "<ID>" the range from '<' to '>' inclusive
            // is copied.
            var dataBuff = new byte[endIdx + 1 - startIdx];
            Array.Copy(data, startIdx, dataBuff, 0, dataBuff.Length);
            outStrList.Add(SysImport.byteArrayToString(dataBuff, srcEncoding, destEncoding));
            startIdx = endIdx + 1;
            
            // If '>' is the last byte, this loop never runs and the list holds only the first
            // item.
            while (startIdx < data.Length)
            {
                // Trace over the bytes "a\rb\r" after '>': "a" is added first. The CR after "b" is
                // the final byte, so "b" and an empty string are added and the loop stops, giving
                // [ID, "a", "b", ""]. A segment with no CR after it runs to the end of the array.
                endIdx = Array.IndexOf<byte>(data, cs_MsgValue_ListSeparator, startIdx);
                if (endIdx < 0)
                {
					endIdx = data.Length;
                }

                dataBuff = new byte[endIdx - startIdx];
                Array.Copy(data, startIdx, dataBuff, 0, dataBuff.Length);
                outStrList.Add(SysImport.byteArrayToString(dataBuff, srcEncoding, destEncoding));
                if (endIdx == data.Length-1)
                {
                    outStrList.Add(string.Empty);
                    startIdx = data.Length;
                }
                else
                {
                    startIdx = endIdx + 1;
                }
            }
            return true;
        }
    }
}
