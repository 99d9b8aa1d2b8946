using lorrevia.com.Bridge.Common;

namespace lorrevia.com.UCS.Common
{
    /// <summary>
    /// 製品共通のプロキシ設定（INI/UCSWebProxy.ini）
    /// </summary>
    public class INIWebProxy : INIWebProxyBase
    {
        /// <summary>
        /// INIファイル名
        /// </summary>
        public const string c_FileName = "UCSWebProxy.ini";

        /// <summary>
        /// 製品共通のプロキシ設定を読み込みます。
        /// </summary>
        public INIWebProxy()
            : base(UCSEnvironments.SystemCD, c_FileName)
        {
        }
    }
}
