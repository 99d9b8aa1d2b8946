/*
 * Supplies fixed strings used in settings, here the User-Agent sent by response watching.
 */
namespace lorrevia.com.UCS.Common
{
    /// <summary>
    /// 設定用の文字列
    /// </summary>
    public static class INIResource
    {
        /// <summary>
        /// 応答監視で送るUser-Agent
        /// </summary>
        public static string Http_UserAgent_ResponseWatch
        {
            get { return "UCSWatch-ResponseWatch/1.0"; }
        }
    }
}
