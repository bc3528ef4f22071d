/*
 * Reads and writes whole text files in SysImport's default encoding, returning success as a bool
 * and any exception's message in err.
 */
using System;
using System.IO;

namespace GameBase
{
    // 文本文件的读写（程序默认编码）。
    public class TextFile
    {
        public static bool readFile(string fileName, out string text, out string err)
        {
            // Both outputs are set first, so a failed read returns false with text empty.
            text = string.Empty;
            err = string.Empty;
            try
            {
                text = File.ReadAllText(fileName, SysImport.getDefaultEncoding());
                return true;
            }
            catch (Exception e)
            {
                err = e.Message;
            }
            return false;
        }

        public static bool writeFile(string fileName, string text, bool append, out string err)
        {
            err = string.Empty;
            try
            {
                string dir = Path.GetDirectoryName(fileName);
                // A bare name such as "a.txt" gives an empty directory, so creation is skipped and
                // the path resolves against the working directory.
                if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                if (append)
                {
                    // Null text is written as empty, so the file is still created if it is
                    // missing.
                    File.AppendAllText(fileName, text ?? string.Empty, SysImport.getDefaultEncoding());
                }
                else
                {
                    File.WriteAllText(fileName, text ?? string.Empty, SysImport.getDefaultEncoding());
                }
                return true;
            }
            catch (Exception e)
            {
                err = e.Message;
            }
            return false;
        }
    }
}
