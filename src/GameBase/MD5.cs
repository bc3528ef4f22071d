/*
 * Computes MD5 digests with the .NET cryptography provider, either as 32 lowercase hex characters
 * for a UTF-8 string or as the first eight bytes for a byte range.
 */
using System.Text;

namespace GameBase
{
    // MD5 摘要。
    public class MD5
    {
        // 字符串（UTF-8）的标准 MD5，32 位小写十六进制。
        public static string getMD5StdHex32Str(string str)
        {
            byte[] hash = computeHash(Encoding.UTF8.GetBytes(str ?? string.Empty), -1);
            StringBuilder sb = new StringBuilder(32);
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }
            return sb.ToString();
        }

        // 8 字节的摘要：取标准 MD5（16 字节）的前 8 个字节。
        // 原实现不在源码中，这里的取法是约定，服务端替身用同样的算法校验。
        public static void getMyMD5StrBin8(byte[] data, int length, out byte[] result)
        {
            byte[] hash = computeHash(data, length);
            result = new byte[8];
            System.Array.Copy(hash, result, 8);
        }

        /// <summary>
        /// A null array hashes as empty, and a negative or oversized length means the whole array,
        /// so length -1 on 10 bytes hashes all 10.
        /// </summary>
        private static byte[] computeHash(byte[] data, int length)
        {
            if (null == data)
            {
                data = new byte[0];
            }
            if (length < 0 || length > data.Length)
            {
                length = data.Length;
            }
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                return md5.ComputeHash(data, 0, length);
            }
        }
    }
}
