/*
 * Gives the INI folder shared by all UCS settings, taken from the Bridge environment held by
 * UCSEnvironments.
 */
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.UCS.Common
{
    /// <summary>
    /// UCSのINIファイル共通の設定
    /// </summary>
    public static class INISystem
    {
        /// <summary>
        /// UCSのINIファイルのフォルダ
        /// </summary>
        public static string INIFileFolderPath
        {
            get { return UCSEnvironments.BRGEnvironments.INIFileFolderPath; }
        }
    }
}
