/*
 * Computes the MD5 digest of a string's UTF-8 bytes and returns it as a lowercase hexadecimal
 * string.
 */
using System;
using System.Security.Cryptography;
using System.Text;

[UnityEngine.NotConvertedAttribute]
[UnityEngine.NotRenamedAttribute]
public static class MD5Wrapper
{
    [UnityEngine.NotRenamedAttribute]
    public static string Md5Sum(string strToEncrypt)
    {
        UTF8Encoding ue = new UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        // hash bytes
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        // Convert the hash bytes to a string (base 16)
        string hashString = "";

        for (int i = 0; i < hashBytes.Length; i++)
        {
            // Base-16 conversion drops leading zeros, so a byte of 0x0a gives "a" and the pad
            // turns it into "0a".
            hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        // MD5 always yields 16 bytes, so the joined text is already 32 characters long.
        return hashString.PadLeft(32, '0');
    }
}
