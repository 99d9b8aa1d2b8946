/*
 * Keeps the service-watch settings from UCSServiceWatch.ini in the system INI folder as static
 * values shared by the whole process. The static constructor opens the file and loads both values
 * once. Refresh reloads them only when the INIFile's own Refresh returns true, so readers call
 * Refresh first to pick up edits.
 */
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Common;

namespace lorrevia.com.UCS.Watch
{
    /// <summary>
    /// サービス監視の設定（INI/UCSServiceWatch.ini）
    /// </summary>
    public static class INIServiceWatch
    {
        /// <summary>
        /// INIファイル名
        /// </summary>
        public const string c_FileName = "UCSServiceWatch.ini";

        private static INIFile s_INIFile;

        /// <summary>
        /// 監視するサービス名
        /// </summary>
        public static string[] ServiceNames { get; private set; }

        /// <summary>
        /// 状態が変わらないときに書き直す間隔（秒、既定 1800）
        /// </summary>
        public static int ServiceMonitorIntervalSeconds { get; private set; }

        static INIServiceWatch()
        {
            s_INIFile = new INIFile(INISystem.INIFileFolderPath, c_FileName, false);
            doLoad();
        }

        /// <summary>
        /// ファイルが変わっていれば読み直します。
        /// </summary>
        public static void Refresh()
        {
            if (s_INIFile.Refresh())
            {
                doLoad();
            }
        }

        private static void doLoad()
        {
            ServiceNames = s_INIFile["ServiceNames"].Params;
            // 1800 is passed as the fallback for when the key yields no single integer.
            ServiceMonitorIntervalSeconds = s_INIFile["ServiceMonitorIntervalSeconds"].GetIntSingleValue(1800);
        }
    }
}
