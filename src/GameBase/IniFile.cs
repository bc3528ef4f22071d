/*
 * Holds an INI file in memory as a case-insensitive map from section name to a case-insensitive
 * key/value map, plus a list that keeps the sections in the order they were first seen. readFile
 * clears both and loads the text, either directly with the chosen encoding or through
 * CryptoBase64TextFile with the key, and passes it to parseText. readValue and writeValue then
 * work on the maps, and saveFile writes them back in the same section order. Sections are only
 * added through getOrCreateSection, which keeps the list and the map in step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GameBase
{
    // ini 文件：[节] 与 键=值，以 ; 或 # 开头的行为注释。节名和键名不区分大小写。
    // 加密方式下，整个文本用密钥做 DES 加密后以 Base64 存放（见 CryptoBase64TextFile）。
    public class IniFile
    {
        /// <summary>
        /// Path used by both readFile and saveFile; when it is empty, both return false.
        /// </summary>
        private string m_FileName = string.Empty;
        private string m_Key = string.Empty;
        /// <summary>
        /// When true, reading and saving go through CryptoBase64TextFile with m_Key, and m_Encoding
        /// is not passed along.
        /// </summary>
        private bool m_IsCrypto = false;
        private Encoding m_Encoding = null;

        /// <summary>
        /// Section names in first-seen order, which saveFile and getSectionNameByIdx follow; each
        /// name is also a key of m_Sections.
        /// </summary>
        private List<string> m_SectionNames = new List<string>();
        /// <summary>
        /// Lookup ignores case, so [Main] and [main] share one section, and the list keeps the
        /// spelling seen first.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> m_Sections =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public IniFile(string fileName)
        {
            m_FileName = fileName;
            m_Encoding = SysImport.getDefaultEncoding();
        }

        /// <summary>
        /// The key is handed unchanged to CryptoBase64TextFile and only matters when isCrypto is
        /// true.
        /// </summary>
        public IniFile(string fileName, string key, bool isCrypto)
        {
            m_FileName = fileName;
            m_Key = key;
            m_IsCrypto = isCrypto;
            m_Encoding = SysImport.getDefaultEncoding();
        }

        public IniFile(string fileName, Encoding encoding)
        {
            m_FileName = fileName;
            // A null encoding falls back to UTF-8 without a BOM.
            m_Encoding = (null != encoding) ? encoding : SysImport.getDefaultEncoding();
        }

        // 读入并解析文件。文件不存在或读不出时返回 false，内容为空。
        public bool readFile()
        {
            // Clearing first means a failed read leaves the object empty rather than still holding
            // the previous contents.
            this.clear();
            if (string.IsNullOrEmpty(m_FileName) || !File.Exists(m_FileName))
            {
                return false;
            }

            string text = string.Empty;
            string err;
            try
            {
                if (m_IsCrypto)
                {
                    if (!CryptoBase64TextFile.readFile(m_FileName, m_Key, out text, out err))
                    {
                        TextLog.writeLine(TLogType.ltError, err);
                        return false;
                    }
                }
                else
                {
                    text = File.ReadAllText(m_FileName, m_Encoding);
                }
            }
            catch (Exception e)
            {
                TextLog.writeLine(TLogType.ltError, e.Message);
                return false;
            }
            this.parseText(text);
            return true;
        }

        // 解析 ini 文本，加到已有内容中。
        public void parseText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            string curSection = string.Empty;
            // Lines are split on '\n' only; the Trim below removes the '\r' that CRLF line endings
            // leave behind.
            string[] lines = text.Split(new char[] { '\n' });
            foreach (string rawLine in lines)
            {
                string line = rawLine.Trim();
                // A byte-order mark can survive decoding at the start of the first line; it is
                // stripped so that a header there is still recognised.
                if (line.Length > 0 && line[0] == '\uFEFF')
                {
                    line = line.Substring(1).Trim();
                }
                if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                {
                    continue;
                }

                if (line[0] == '[')
                {
                    int endIdx = line.IndexOf(']');
                    // A header without ']' takes the rest of the line, so '[Main' gives 'Main';
                    // '[]' gives the unnamed section.
                    curSection = (endIdx > 0 ? line.Substring(1, endIdx - 1) : line.Substring(1)).Trim();
                    this.getOrCreateSection(curSection);
                    continue;
                }

                // idx > 0 skips lines with no '=' and lines that start with '=', which would have
                // an empty key. Splitting at the first '=' lets values contain '=', so 'url=a=b'
                // gives the value 'a=b'. Keys that come before any header go into the unnamed
                // section, and a repeated key overwrites the earlier value.
                int idx = line.IndexOf('=');
                if (idx > 0)
                {
                    string key = line.Substring(0, idx).Trim();
                    string value = line.Substring(idx + 1).Trim();
                    this.getOrCreateSection(curSection)[key] = value;
                }
            }
        }

        /// <summary>
        /// Returns defaultValue when the section or key is missing, or when key is null; a key that
        /// is present with an empty value returns the empty string, not the default.
        /// </summary>
        public string readValue(string section, string key, string defaultValue)
        {
            Dictionary<string, string> keyValues = this.getSection(section);
            string value;
            if (null != keyValues && null != key && keyValues.TryGetValue(key, out value))
            {
                return value;
            }
            return defaultValue;
        }

        /// <summary>
        /// A null key is ignored and a null value is stored as the empty string; changes stay in
        /// memory until saveFile.
        /// </summary>
        public void writeValue(string section, string key, string value)
        {
            if (null == key)
            {
                return;
            }
            this.getOrCreateSection(section)[key] = (null != value) ? value : string.Empty;
        }

        // 节的全部键值；没有此节时返回 null。
        public Dictionary<string, string> getSection(string section)
        {
            Dictionary<string, string> keyValues;
            // A null section maps to the unnamed section. The dictionary returned is the one held
            // inside, so edits made through it change what saveFile writes.
            if (m_Sections.TryGetValue(section ?? string.Empty, out keyValues))
            {
                return keyValues;
            }
            return null;
        }

        /// <summary>
        /// An out-of-range index returns the empty string, which is also the name of the unnamed
        /// section.
        /// </summary>
        public string getSectionNameByIdx(int idx)
        {
            if (idx >= 0 && idx < m_SectionNames.Count)
            {
                return m_SectionNames[idx];
            }
            return string.Empty;
        }

        public int sectionCount
        {
            get { return m_SectionNames.Count; }
        }

        public void clear()
        {
            m_SectionNames.Clear();
            m_Sections.Clear();
        }

        // 写回文件。
        public bool saveFile()
        {
            if (string.IsNullOrEmpty(m_FileName))
            {
                return false;
            }

            StringBuilder sb = new StringBuilder();
            foreach (string sectionName in m_SectionNames)
            {
                Dictionary<string, string> keyValues = m_Sections[sectionName];
                // The unnamed section is written as '[]' only when it has keys, and parsing '[]'
                // maps back to the empty name, so keys that came before any header survive a save
                // and reload. An empty named section still keeps its header.
                if (sectionName.Length > 0 || keyValues.Count > 0)
                {
                    sb.Append('[').Append(sectionName).Append("]\r\n");
                }
                foreach (KeyValuePair<string, string> kvp in keyValues)
                {
                    sb.Append(kvp.Key).Append('=').Append(kvp.Value).Append("\r\n");
                }
                sb.Append("\r\n");
            }

            string err;
            if (m_IsCrypto)
            {
                // In encrypted mode the whole text and the key are handed to CryptoBase64TextFile,
                // and only a false result with its message is logged.
                if (!CryptoBase64TextFile.writeFile(m_FileName, m_Key, sb.ToString(), false, out err))
                {
                    TextLog.writeLine(TLogType.ltError, err);
                    return false;
                }
                return true;
            }

            try
            {
                string dir = Path.GetDirectoryName(m_FileName);
                // Creates a missing parent folder so that a first save to a new place works; a
                // bare file name gives an empty dir and skips this step.
                if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                File.WriteAllText(m_FileName, sb.ToString(), m_Encoding);
                return true;
            }
            catch (Exception e)
            {
                TextLog.writeLine(TLogType.ltError, e.Message);
            }
            return false;
        }

        /// <summary>
        /// This is the only place sections are added, so m_SectionNames and m_Sections always hold
        /// the same names; null maps to the empty name, as in getSection.
        /// </summary>
        private Dictionary<string, string> getOrCreateSection(string section)
        {
            section = section ?? string.Empty;
            Dictionary<string, string> keyValues;
            if (!m_Sections.TryGetValue(section, out keyValues))
            {
                keyValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                m_Sections[section] = keyValues;
                m_SectionNames.Add(section);
            }
            return keyValues;
        }
    }
}
