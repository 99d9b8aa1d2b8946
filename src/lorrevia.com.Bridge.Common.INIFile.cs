/*
 * Loads an INI-style file into keys, each holding an ordered list of values, keeps the keys in
 * first-seen order, and writes them back with Save or SaveAs. Key lookups ignore case. Asking the
 * indexer for an unknown key adds an empty key rather than failing. After each load or Save, the
 * file's existence and last write time are remembered, so Refresh reloads only when the file has
 * appeared, vanished or been rewritten since. doLoad builds fresh collections and swaps them in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// One INI file: a line [Key] starts a key, each following non-empty line is one of its
    /// values, and lines starting with ';' are comments.
    /// </summary>
    public class INIFile
    {
        private const string c_CommentMark = ";";

        private string m_FolderPath;
        private string m_FileName;
        /// <summary>
        /// Key names in first-seen order, kept alongside m_Keys so SaveAs writes keys in file
        /// order, followed by keys added later.
        /// </summary>
        private List<string> m_KeyNames;
        private Dictionary<string, INIKey> m_Keys;
        /// <summary>
        /// Snapshot of the file as last loaded or saved by this instance, compared by Refresh; a
        /// missing file is recorded with DateTime.MinValue.
        /// </summary>
        private bool m_LoadedExists;
        private DateTime m_LoadedLastWriteTime;

        /// <summary>
        /// INIファイル名
        /// </summary>
        public string INIFileName
        {
            get { return m_FileName; }
        }

        /// <summary>
        /// INIファイルの属性（Existsは現在の有無）
        /// </summary>
        public FileInfo INIAttribute
        {
            // A new FileInfo on each access, so Exists and the times reflect the disk at the
            // moment of the call.
            get { return new FileInfo(doGetFilePath()); }
        }

        /// <summary>
        /// キーを取得します。存在しないキーは値なしのキーになります。
        /// </summary>
        /// <param name="inKey">キー名</param>
        public INIKey this[string inKey]
        {
            get
            {
                lock (m_Keys)
                {
                    INIKey key;
                    // Lookup ignores case, so ["Port"] and ["PORT"] return the same key; a key
                    // created here is saved only once it holds a non-empty value.
                    if (!m_Keys.TryGetValue(inKey, out key))
                    {
                        key = new INIKey();
                        m_Keys.Add(inKey, key);
                        m_KeyNames.Add(inKey);
                    }
                    return key;
                }
            }
        }

        /// <summary>
        /// INIファイルを読み込みます。
        /// </summary>
        /// <param name="inFolderPath">フォルダ</param>
        /// <param name="inFileName">ファイル名</param>
        /// <param name="inEncrypted">暗号化ファイルか（常にfalse）</param>
        public INIFile(string inFolderPath, string inFileName, bool inEncrypted)
            : this(inFolderPath, inFileName, inEncrypted, false)
        {
        }

        /// <summary>
        /// INIファイルを読み込みます。
        /// </summary>
        /// <param name="inFolderPath">フォルダ</param>
        /// <param name="inFileName">ファイル名</param>
        /// <param name="inEncrypted">暗号化ファイルか（常にfalse）</param>
        /// <param name="inReadOnly">読み取り専用か（常にfalse）</param>
        public INIFile(string inFolderPath, string inFileName, bool inEncrypted, bool inReadOnly)
        {
            m_FolderPath = inFolderPath;
            m_FileName = inFileName;
            // The file is read at once; a missing file gives an empty set of keys rather than an
            // error.
            doLoad();
        }

        /// <summary>
        /// ファイルが前回の読み込み・保存の後に変わっていれば読み直します。
        /// </summary>
        /// <returns>true:読み直した</returns>
        public bool Refresh()
        {
            FileInfo fileInfo = this.INIAttribute;
            // No reload while the file stays missing, or stays present with the same last write
            // time; appearing, vanishing or any new write time triggers a reload.
            if (fileInfo.Exists == m_LoadedExists && (!fileInfo.Exists || fileInfo.LastWriteTimeUtc == m_LoadedLastWriteTime))
            {
                return false;
            }
            // Reloading replaces every INIKey, so keys fetched before Refresh no longer belong to
            // this file and edits to them are not saved.
            doLoad();
            return true;
        }

        /// <summary>
        /// ファイルに保存します。
        /// </summary>
        /// <param name="inSystemCD">システム識別コード</param>
        public void Save(string inSystemCD)
        {
            SaveAs(inSystemCD, doGetFilePath());
            // Recording the state after writing stops the next Refresh from reloading the file
            // this instance has just written.
            doSetLoadedState();
        }

        /// <summary>
        /// 指定したファイルに保存します。
        /// </summary>
        /// <param name="inSystemCD">システム識別コード</param>
        /// <param name="inSaveFilePath">保存先のフルパス</param>
        public void SaveAs(string inSystemCD, string inSaveFilePath)
        {
            StringBuilder text = new StringBuilder();
            // The first line is a comment holding inSystemCD; doLoad skips it as a comment when
            // the file is read back.
            text.AppendLine(c_CommentMark + "SystemCD=" + inSystemCD);
            lock (m_Keys)
            {
                foreach (string keyName in m_KeyNames)
                {
                    string[] values = m_Keys[keyName].Params;
                    // A key without values reads the same as a missing key, so it is not written.
                    if (Array.TrueForAll(values, string.IsNullOrEmpty))
                    {
                        continue;
                    }
                    text.AppendLine("[" + keyName + "]");
                    foreach (string value in values)
                    {
                        // Empty values inside a key are dropped too, because doLoad skips blank
                        // lines and would not read them back as values.
                        if (!string.IsNullOrEmpty(value))
                        {
                            // Values are written as they are; doLoad trims whitespace from them
                            // when reading back.
                            text.AppendLine(value);
                        }
                    }
                }
            }
            string folderPath = Path.GetDirectoryName(inSaveFilePath);
            // A bare file name has an empty folder part, so the file is written relative to the
            // current directory.
            if (folderPath.Length != 0)
            {
                Directory.CreateDirectory(folderPath);
            }
            // Replaces the whole file, written as UTF-8 without a byte-order mark.
            File.WriteAllText(inSaveFilePath, text.ToString(), new UTF8Encoding(false));
        }

        private string doGetFilePath()
        {
            return Path.Combine(m_FolderPath, m_FileName);
        }

        private void doLoad()
        {
            List<string> keyNames = new List<string>();
            // Case-insensitive, so [Port] and [PORT] in one file merge into one key, named as
            // first seen, with values in file order.
            Dictionary<string, INIKey> keys = new Dictionary<string, INIKey>(StringComparer.OrdinalIgnoreCase);
            string filePath = doGetFilePath();
            if (File.Exists(filePath))
            {
                INIKey key = null;
                // Reads as UTF-8; a leading byte-order mark is detected and not returned as text.
                foreach (string line in File.ReadAllLines(filePath, Encoding.UTF8))
                {
                    // Each line is trimmed, so indented keys and values are accepted and values
                    // lose surrounding whitespace.
                    string text = line.Trim();
                    if (text.Length == 0 || text.StartsWith(c_CommentMark))
                    {
                        continue;
                    }
                    if (text.StartsWith("[") && text.EndsWith("]"))
                    {
                        // The name between the brackets is not trimmed: the line "[ a ]" gives the
                        // key " a ".
                        string keyName = text.Substring(1, text.Length - 2);
                        if (!keys.TryGetValue(keyName, out key))
                        {
                            key = new INIKey();
                            keys.Add(keyName, key);
                            keyNames.Add(keyName);
                        }
                        continue;
                    }
                    // A value before the first key belongs to no key and is skipped.
                    if (key != null)
                    {
                        key.ParamList.Add(text);
                    }
                }
            }
            // The fields change only after the whole file has been read.
            m_KeyNames = keyNames;
            m_Keys = keys;
            doSetLoadedState();
        }

        private void doSetLoadedState()
        {
            FileInfo fileInfo = this.INIAttribute;
            m_LoadedExists = fileInfo.Exists;
            m_LoadedLastWriteTime = fileInfo.Exists ? fileInfo.LastWriteTimeUtc : DateTime.MinValue;
        }
    }
}
