/*
 * Appends one tab-separated line per message to a daily log file named after the service, in a Log
 * folder under RootFolderPath. The file path is rebuilt on every call, so a new file starts when
 * the local date changes. A process-wide lock serialises the create-folder-and-append step across
 * all writer instances.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// サービスのログを Log/&lt;ServiceName&gt;_&lt;yyyyMMdd&gt;.log に1メッセージ1行で追記します。
    /// </summary>
    public class BRGLogWriter
    {
        /// <summary>
        /// Static, so every writer in the process shares this one lock, even writers for different
        /// services.
        /// </summary>
        private static readonly object s_Lock = new object();

        private NTServiceBase m_NTServiceBase;

        /// <summary>
        /// サービス自身のメッセージリソース
        /// </summary>
        public object Resource { get; private set; }

        /// <summary>
        /// BRGLogWriterを生成します。
        /// </summary>
        /// <param name="inNTServiceBase">サービス</param>
        /// <param name="inResource">メッセージリソース</param>
        public BRGLogWriter(NTServiceBase inNTServiceBase, object inResource)
        {
            m_NTServiceBase = inNTServiceBase;
            Resource = inResource;
        }

        /// <summary>
        /// 1行を書き込みます。
        /// </summary>
        /// <param name="inLevel">レベル</param>
        /// <param name="inSubModule">サブモジュール名</param>
        /// <param name="inOwnerCD">オーナー識別コード</param>
        /// <param name="inMessage">メッセージ</param>
        public void WriteLine(string inLevel, string inSubModule, string inOwnerCD, string inMessage)
        {
            DateTime now = DateTime.Now;
            // Line breaks in the message become spaces so each message stays on one line; for
            // example "a\r\nb" is written as "a b". A null message is written as empty.
            string line = string.Join("\t", now.ToString("yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture), inLevel, inSubModule, inOwnerCD,
                (inMessage ?? string.Empty).Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' '));
            string folderPath = Path.Combine(BRGEnvironments.RootFolderPath, "Log");
            // The single timestamp supplies both the line's time and the file's date, so a line
            // stamped 23:59:59.999 never lands in the next day's file.
            string filePath = Path.Combine(folderPath, m_NTServiceBase.ServiceName + "_" + now.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + ".log");
            lock (s_Lock)
            {
                Directory.CreateDirectory(folderPath);
                // UTF-8 without a byte-order mark, so no BOM is ever written into the log, whether
                // the file is new or existing.
                File.AppendAllText(filePath, line + Environment.NewLine, new UTF8Encoding(false));
            }
        }
    }
}
