/*
 * Shared static helpers for string comparison, text-to-bool conversion, choosing and converting
 * text encodings, rounding ticks, counting days and comparing arrays element by element. File text
 * uses UTF-8 without a BOM, while server traffic uses code page 936. That code page is only
 * available once the code-page provider is registered, so both the module initializer and
 * getGB2312Encoding register it, and the encoding is cached after the first lookup.
 */
using System;
using System.Text;

namespace GameBase
{
    // 系统相关的公共函数：字符串比较、布尔转换、编码、时间换算。
    public static class SysImport
    {
        private const int GB2312CodePage = 936;
        /// <summary>
        /// Set once registration has run, so later calls to registerEncodingProvider do nothing.
        /// </summary>
        private static bool g_IsEncodingProviderRegistered = false;
        /// <summary>
        /// Filled on the first call to getGB2312Encoding and reused after that.
        /// </summary>
        private static Encoding g_GB2312Encoding = null;
        private static readonly Encoding g_DefaultEncoding = new UTF8Encoding(false);

        // .NET 默认没有 GB2312（代码页 936），程序集加载时先注册代码页编码。
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void registerEncodingProvider()
        {
            if (!g_IsEncodingProviderRegistered)
            {
                g_IsEncodingProviderRegistered = true;
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            }
        }

        /// <summary>
        /// This is an extension method; two nulls compare equal, while null against any string is
        /// false.
        /// </summary>
        public static bool strIsEqualIgnoreCase(this string str1, string str2)
        {
            return string.Equals(str1, str2, StringComparison.OrdinalIgnoreCase);
        }

        public static bool strIsEqual(string str1, string str2)
        {
            return string.Equals(str1, str2, StringComparison.Ordinal);
        }

        // "1"、"true"、"yes" 为真，其余为假。
        public static bool strToBool(string str)
        {
            // The value is trimmed first, so ' TRUE ' is true; values such as '2', 'on' or null
            // are false.
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }
            str = str.Trim();
            return str == "1" || strIsEqualIgnoreCase(str, "true") || strIsEqualIgnoreCase(str, "yes");
        }

        public static string boolToStr(bool value)
        {
            // Writes '1' or '0', which strToBool reads back as the same value.
            return value ? "1" : "0";
        }

        public static int boolToInt(bool value)
        {
            return value ? 1 : 0;
        }

        // 程序内部（文件、日志）的编码：UTF-8，写文件时不带 BOM。
        public static Encoding getDefaultEncoding()
        {
            return g_DefaultEncoding;
        }

        public static Encoding getGB2312Encoding()
        {
            if (null == g_GB2312Encoding)
            {
                // Registration has to come before GetEncoding(936), since the code page is unknown
                // without the provider.
                registerEncodingProvider();
                g_GB2312Encoding = Encoding.GetEncoding(GB2312CodePage);
            }
            return g_GB2312Encoding;
        }

        // 与服务器通信的编码。
        public static Encoding getCommunicationEncoding()
        {
            return getGB2312Encoding();
        }

        // 把字符串从源编码转到目标编码（目标编码不能表示的字符被替换）。
        public static string convertString(string str, Encoding srcEncoding, Encoding destEncoding)
        {
            if (string.IsNullOrEmpty(str) || null == srcEncoding || null == destEncoding)
            {
                return str;
            }
            // The result is decoded again with destEncoding, so characters that destEncoding
            // cannot hold come back as its replacement character.
            byte[] destBytes = Encoding.Convert(srcEncoding, destEncoding, srcEncoding.GetBytes(str));
            return destEncoding.GetString(destBytes);
        }

        // 字符串按目标编码转成字节。
        public static byte[] stringToByteArray(string str, Encoding srcEncoding, Encoding destEncoding)
        {
            if (null == str)
            {
                return new byte[0];
            }
            if (null == srcEncoding || null == destEncoding)
            {
                // When either encoding is missing, no conversion takes place: the string is
                // encoded with destEncoding if given, otherwise srcEncoding, otherwise UTF-8.
                return (destEncoding ?? srcEncoding ?? getDefaultEncoding()).GetBytes(str);
            }
            // srcEncoding only serves as the intermediate step; the bytes returned are in
            // destEncoding.
            return Encoding.Convert(srcEncoding, destEncoding, srcEncoding.GetBytes(str));
        }

        // 按源编码解出字节中的字符串。
        public static string byteArrayToString(byte[] bytes, Encoding srcEncoding, Encoding destEncoding)
        {
            if (null == bytes || bytes.Length == 0)
            {
                return string.Empty;
            }
            if (null == srcEncoding || null == destEncoding)
            {
                // When either encoding is missing, the bytes are decoded directly, preferring
                // srcEncoding, then destEncoding, then UTF-8.
                return (srcEncoding ?? destEncoding ?? getDefaultEncoding()).GetString(bytes);
            }
            return destEncoding.GetString(Encoding.Convert(srcEncoding, destEncoding, bytes));
        }

        public static long ticksRoundToMilliseconds(this long ticks)
        {
            // Rounds half up: 15000 ticks (1.5 ms) gives 2, while 14999 gives 1.
            return (ticks + TimeSpan.TicksPerMillisecond / 2) / TimeSpan.TicksPerMillisecond;
        }

        public static long ticksRoundToSeconds(long ticks)
        {
            // Uses the same rounding for seconds, so 5,000,000 ticks (0.5 s) gives 1.
            return (ticks + TimeSpan.TicksPerSecond / 2) / TimeSpan.TicksPerSecond;
        }

        // 毫秒数按天向上取整。
        public static int millisecondCeilToDay(long milliseconds)
        {
            const long msPerDay = 24L * 60 * 60 * 1000;
            if (milliseconds <= 0)
            {
                return 0;
            }
            // Adding msPerDay - 1 makes the division round up: 1 ms gives 1 day, exactly
            // 86,400,000 gives 1, and one more millisecond gives 2.
            return (int)((milliseconds + msPerDay - 1) / msPerDay);
        }

        // 两个数组长度相同且逐个元素相等。
        public static bool ArrayCompare<T>(T[] array1, T[] array2)
        {
            // The same reference, including both being null, counts as equal; a single null does
            // not.
            if (object.ReferenceEquals(array1, array2))
            {
                return true;
            }
            if (null == array1 || null == array2 || array1.Length != array2.Length)
            {
                return false;
            }
            // The default comparer is used, so strings compare by value and with case sensitivity.
            var comparer = System.Collections.Generic.EqualityComparer<T>.Default;
            for (int i = 0; i < array1.Length; i++)
            {
                if (!comparer.Equals(array1[i], array2[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
