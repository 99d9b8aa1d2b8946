/*
 * Holds UCS-wide environment values: the fixed system code and one BRGEnvironments instance that
 * is created once and shared by every caller.
 */
namespace lorrevia.com.UCS.Common
{
    /// <summary>
    /// UCSの環境値
    /// </summary>
    public static class UCSEnvironments
    {
        private static Bridge.Common.BRGEnvironments s_BRGEnvironments = new Bridge.Common.BRGEnvironments();

        /// <summary>
        /// システム識別コード
        /// </summary>
        public static string SystemCD
        {
            // Also passed as the system code by INIWebProxy.
            get { return "UCS"; }
        }

        /// <summary>
        /// Bridgeの環境値
        /// </summary>
        public static Bridge.Common.BRGEnvironments BRGEnvironments
        {
            get { return s_BRGEnvironments; }
        }
    }
}
