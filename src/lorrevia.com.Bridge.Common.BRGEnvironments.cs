/*
 * Supplies fixed values shared by the Bridge code: a one-second default sleep interval and folder
 * paths derived from the folder this assembly is loaded from.
 */
using System.IO;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// Bridge共通の環境値
    /// </summary>
    public class BRGEnvironments
    {
        /// <summary>
        /// 標準の待機間隔（ミリ秒）
        /// </summary>
        public static int DefaultServiceSleepIntervalMilliSeconds
        {
            get { return 1000; }
        }

        /// <summary>
        /// プログラムのルートフォルダ（UCSWatchSRVアセンブリのフォルダ）
        /// </summary>
        internal static string RootFolderPath
        {
            // Built from the assembly's Location, so the paths follow wherever the DLL sits rather
            // than the process's current directory.
            get { return Path.GetDirectoryName(typeof(BRGEnvironments).Assembly.Location); }
        }

        /// <summary>
        /// INIファイルのフォルダ
        /// </summary>
        public string INIFileFolderPath
        {
            get { return Path.Combine(RootFolderPath, "INI"); }
        }
    }
}
