/*
 * File access goes through TextFile and the cipher through CryptoMemoryStream, both using
 * SysImport's default encoding; appending re-encrypts the whole file.
 */
namespace GameBase
{
    // 加密的文本文件：内容用密钥做 DES 加密后以 Base64 存放（见 CryptoMemoryStream）。
    public class CryptoBase64TextFile
    {
        public static bool readFile(string fileName, string key, out string text, out string err)
        {
            text = string.Empty;
            string cypherText;
            if (!TextFile.readFile(fileName, out cypherText, out err))
            {
                return false;
            }
            // Surrounding whitespace is trimmed first, so a file holding only whitespace reads as
            // empty text with success and is not decrypted.
            cypherText = cypherText.Trim();
            if (string.IsNullOrEmpty(cypherText))
            {
                return true;
            }
            return CryptoMemoryStream.desDecryptFromBase64String(cypherText, key, SysImport.getDefaultEncoding(), out text, out err);
        }

        public static bool writeFile(string fileName, string key, string text, bool append, out string err)
        {
            err = string.Empty;
            if (append && System.IO.File.Exists(fileName))
            {
                // 密文不能直接追加：先解出原文，再整体加密写回。
                string oldText;
                // If the old content cannot be read or decrypted with this key, the write is
                // abandoned and the file is left unchanged.
                if (!readFile(fileName, key, out oldText, out err))
                {
                    return false;
                }
                text = oldText + text;
            }
            string cypherText = CryptoMemoryStream.desEncryptToBase64String(text, key, SysImport.getDefaultEncoding());
            // Always overwrites the file, since any appended part is already folded into text.
            return TextFile.writeFile(fileName, cypherText, false, out err);
        }
    }
}
