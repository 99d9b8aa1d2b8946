/*
 * Base for Windows services that creates a BRGLogWriter for itself at construction and exposes it
 * read-only.
 */
using System.ServiceProcess;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// ログ出力を持つWindowsサービスの基底クラス
    /// </summary>
    public abstract class NTServiceBase : ServiceBase
    {
        private BRGLogWriter m_BRGLogWriter;

        /// <summary>
        /// サービスのログ出力
        /// </summary>
        public BRGLogWriter BRGLogWriter
        {
            get { return m_BRGLogWriter; }
        }

        /// <summary>
        /// NTServiceBaseを生成します。
        /// </summary>
        /// <param name="inResource">サービス自身のメッセージリソース</param>
        protected NTServiceBase(object inResource)
        {
            // Passes this service and the caller's resource object; the writer is created once and
            // never replaced.
            m_BRGLogWriter = new BRGLogWriter(this, inResource);
        }
    }
}
