/*
 * Static helpers DES-encrypt text to bytes or Base64 and back. They derive the DES key, and
 * optionally the IV, from strings through an MD5 routine, and also give an uppercase hex MD5
 * digest of a string. The Base64 helpers wrap desEncrypt and desDecrypt. Decryption and Base64
 * parsing failures return false, with the exception message in an out parameter. The file also
 * holds GlobalSoundMgr, a lazily created singleton that keeps registered IAudioSource objects and
 * pushes the global sound flag to each one when the flag changes, plus static helpers for one-shot
 * and background playback.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
namespace GameBase
{
    public class CryptoMemoryStream
    {
        /// <summary>
        /// Fixed 8-byte IV, used whenever no IV string is given; DES requires an 8-byte IV.
        /// </summary>
        static readonly byte[] IV = new byte[] { 0x9A, 0x2B, 0xDA, 0x68, 0x97, 0xAD, 0xCF, 0xF1 };
        static byte[] getIVKey(string iv)
        {
            // A null or empty iv selects the fixed default; any other string is hashed like a key.
            // Encrypt and decrypt must therefore receive the same iv string.
            return string.IsNullOrEmpty(iv)?IV:generateKey_64Bits(iv);
        }
        /// <summary>
        /// Returns null for an empty key; every caller in this class rejects empty keys first.
        /// </summary>
        static byte[] generateKey_64Bits(string key)
        {
            if (!string.IsNullOrEmpty(key))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(key);
                byte[] ret = null;
                // The filled buffer is used directly as the DES key or IV, so it must be 8 bytes
                // long for CreateEncryptor and CreateDecryptor to accept it.
                MD5.getMyMD5StrBin8(bytes, bytes.Length, out ret);
                return ret;
            }
            return null;
        }
		
        /// <summary>
        /// The 16-byte digest becomes 32 uppercase hex characters, two per byte; for example, byte
        /// 0x0a is written as "0A".
        /// </summary>
        public static string getMd5HashHexString_32Bytes(string input)
        {
            System.Security.Cryptography.MD5 md5Hasher = System.Security.Cryptography.MD5.Create();
            byte[] data = md5Hasher.ComputeHash(Encoding.UTF8.GetBytes(input));
            StringBuilder sBuilder = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("X2"));
            }
            return sBuilder.ToString();
        }
        /// <summary>
        /// Returns null for an empty key or empty text. The default iv of "" selects the fixed IV.
        /// </summary>
        public static byte[] desEncrypt(string plainText, string key, Encoding srcEncoding, string iv = "")
        {
            if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(plainText))
            {
                return null;
            }
            DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
            byte[] encryKey = generateKey_64Bits(key);
            byte[] encrypted = null;
            using (MemoryStream mStream = new MemoryStream())
            {
                using (CryptoStream cStream = new CryptoStream(mStream, cryptoProvider.CreateEncryptor(encryKey, getIVKey(iv)), CryptoStreamMode.Write))
                {
                    // Disposing the writer also disposes the CryptoStream, which writes the final
                    // padded block. ToArray is therefore called only after this block, and it
                    // still works on the closed MemoryStream.
                    using (StreamWriter sw = new StreamWriter(cStream, srcEncoding))
                    {
                        sw.Write(plainText);
                    }
                    encrypted = mStream.ToArray();
                }
            }
            return encrypted;
        }
        /// <summary>
        /// Returns true with the decoded text. Returns false for empty input, or for any exception
        /// during decryption, with the exception message in error.
        /// </summary>
        public static bool desDecrypt(byte[] bytes, string key, Encoding destEncoding, out string decryptString, out string error, string iv = "")
        {
            decryptString = string.Empty;
            error = string.Empty;
            // Empty or missing input returns false and leaves error empty.
            if (string.IsNullOrEmpty(key) || bytes == null || bytes.Length == 0)
            {
                return false;
            }
            try
            {
                MemoryStream mStream = new MemoryStream(bytes);
                DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
                byte[] encryKey = generateKey_64Bits(key);
                CryptoStream cStream = new CryptoStream(mStream, cryptoProvider.CreateDecryptor(encryKey, getIVKey(iv)), CryptoStreamMode.Read);
                StreamReader sr = new StreamReader(cStream,destEncoding);
                // Padding is checked at the end of the stream, so a wrong key, a wrong IV or
                // corrupted bytes usually throw here and land in the catch.
                decryptString = sr.ReadToEnd();
                return true;
            }
            catch(Exception e)
            {
                error = e.Message;
            }
            return false;
        }

        /// <summary>
        /// Gives an empty string rather than null when encryption produced nothing.
        /// </summary>
        public static string desEncryptToBase64String(string plainText, string key, Encoding srcEncoding,string iv="")
        {
            byte[] bytes = desEncrypt(plainText, key, srcEncoding, iv);
            if (bytes != null && bytes.Length > 0)
            {
                string resultString = Convert.ToBase64String(bytes);
                return resultString;
            }
            return string.Empty;
        }

        /// <summary>
        /// If Base64 parsing fails, error keeps the parse message and the result is false;
        /// otherwise desDecrypt sets both outputs.
        /// </summary>
        public static bool desDecryptFromBase64String(string cypherBase64Text, string key, Encoding destEncoding, out string decryptString, out string error, string iv = "")
        {
            decryptString = string.Empty;
            error = string.Empty;
            if (!string.IsNullOrEmpty(cypherBase64Text))
            {
                byte[] bytes = null;
                try
                {
                    bytes = Convert.FromBase64String(cypherBase64Text);
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
                if (bytes != null)
                {
                    return desDecrypt(bytes, key, destEncoding, out decryptString, out error, iv);
                }
            }
            return false;
        }
    }
    public class GlobalSoundMgr
    {
        /// <summary>
        /// Created on first use by instance().
        /// </summary>
        static GlobalSoundMgr g_Sources = null;
        List<IAudioSource> m_Sources = new List<IAudioSource>();
        bool m_IsCanPlaying = true;
        private GlobalSoundMgr()
        {
        }

        public static GlobalSoundMgr instance()
        {
            if (g_Sources == null)
            {
                g_Sources = new GlobalSoundMgr();
            }
            return g_Sources;
        }
        /// <summary>
        /// Returns the clip length so callers can time what follows. Returns 0 when nothing was
        /// played, including when sound is switched off globally.
        /// </summary>
        public static float playOneShot(AudioSource source, AudioClip clip)
        {
            if (clip != null && source != null&&instance().isCanPlaying)
            {
                source.PlayOneShot(clip);
                return clip.length;
            }
            return 0;
        }
        /// <summary>
        /// Plays only when allowed and a clip is assigned, otherwise stops. The on/off value comes
        /// from the caller, not from the global flag.
        /// </summary>
        public static void processBackgroundMusic(AudioSource backgroundSource, bool isCanPlaying)
        {
            if (backgroundSource != null)
            {
                if (isCanPlaying && backgroundSource.clip != null)
                {
                    backgroundSource.Play();
                }
                else
                {
                    backgroundSource.Stop();
                }
            }
        }

        /// <summary>
        /// Registering the same source twice keeps one entry and still returns true.
        /// </summary>
        public bool registerSource(IAudioSource source)
        {
            if (source != null)
            {
                int idx = m_Sources.IndexOf(source);
                if (idx < 0)
                {
                    m_Sources.Add(source);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The list holds a reference to each source, so a source keeps receiving changeSoundConfig
        /// until it is unregistered.
        /// </summary>
        public bool unregisterSource(IAudioSource source)
        {
            if (source != null)
            {
                int idx = m_Sources.IndexOf(source);
                if (idx >= 0)
                {
                    m_Sources.RemoveAt(idx);
                }
                return false;
            }
            return false;
        }
        
        public bool isCanPlaying
        {
            get
            {
                return m_IsCanPlaying;
            }
            set
            {
                // Only a real change notifies sources; setting the same value again calls nothing.
                if (m_IsCanPlaying != value)
                {
                    m_IsCanPlaying = value;
                    foreach (IAudioSource source in m_Sources)
                    {
                        source.changeSoundConfig(m_IsCanPlaying);
                    }
                }
            }
        }
    }
}
