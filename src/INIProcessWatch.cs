/*
 * Keeps the process watch settings in static state loaded from one INI file: the ProcessNames
 * entries and the monitor interval. The static constructor opens the file and calls Reload, so the
 * values are ready on first use of the class. Reload replaces both values from the file, and
 * Refresh reloads only when the file object reports a change. Save rewrites every ProcessNames
 * entry, writes the interval only if its setter changed it, and then saves the file.
 */
using System.Collections.Generic;

using BRGc = lorrevia.com.Bridge.Common;
using UCSw = lorrevia.com.UCS.Common;

namespace lorrevia.com.UCS.Watch
{
    public class INIProcessWatch
    {
        /// <summary>
        /// INIファイル名
        /// </summary>
        public const string c_FileName = "UCSProcessWatch.ini";

        #region 共通

        /// <summary>
        /// INIファイル
        /// </summary>
        private static BRGc.INIFile s_INIFile;

        /// <summary>
        /// INIファイル
        /// </summary>
        public static BRGc.INIFile INIFile
        {
            get { return s_INIFile; }
        }
        #endregion

        #region プロセス名
        /// <summary>
        /// プロセス名名
        /// </summary>
        private const string c_ProcessNames = "ProcessNames";

        /// <summary>
        /// プロセス名
        /// </summary>
        private static INIProcessName[] s_INIProcessNames;

        /// <summary>
        /// The setter raises no update flag; Save rewrites the ProcessNames entries regardless.
        /// </summary>
        public static INIProcessName[] INIProcessNames
        {
            get { return s_INIProcessNames; }
            set
            {
                s_INIProcessNames = value;
            }
        }
        #endregion

        #region プロセス監視
        private const string c_ProcessMonitorIntervalSeconds = "ProcessMonitorIntervalSeconds";

        /// <summary>
        /// プロセス監視間隔(秒)
        /// </summary>
        private static int s_ProcessMonitorIntervalSeconds;
        public static int ProcessMonitorIntervalSeconds
        {
            get { return s_ProcessMonitorIntervalSeconds; }
            set
            {
                // Only a real change raises the flag, so Save leaves the stored interval alone
                // when it was set to the same value.
                if (s_ProcessMonitorIntervalSeconds != value)
                {
                    s_ProcessMonitorIntervalSeconds = value;
                    s_UpdatedProcessMonitorIntervalSeconds = true;
                }
            }
        }

        private static bool s_UpdatedProcessMonitorIntervalSeconds;
        #endregion

        #region コンストラクタ
        static INIProcessWatch()
        {
            s_INIFile = new BRGc.INIFile(UCSw.INISystem.INIFileFolderPath, c_FileName, false);
            // An exception from Reload here, such as one from a bad ProcessNames entry, surfaces
            // as a TypeInitializationException on first use of the class.
            Reload();
        }
        #endregion

        #region INI読み書き
        /// <summary>
        /// INIファイルから再読込
        /// </summary>
        public static void Reload()
        {
            // プロセス名
            List<INIProcessName> iniProcessNameList = new List<INIProcessName>();
            // Each parameter under ProcessNames becomes one INIProcessName; one invalid entry
            // throws before the array below is replaced, so the previous list is kept.
            foreach (string param in INIFile[c_ProcessNames].Params)
            {
                iniProcessNameList.Add(new INIProcessName(param));
            }
            s_INIProcessNames = iniProcessNameList.ToArray();

            // プロセス監視
            s_ProcessMonitorIntervalSeconds = INIFile[c_ProcessMonitorIntervalSeconds].GetIntSingleValue(1800);

            // ClearUpdate
            doClearUpdate();
        }

        /// <summary>
        /// 更新クリア
        /// </summary>
        private static void doClearUpdate()
        {
            // Runs after Reload and after Save, so only setter changes made since then are
            // written.
            s_UpdatedProcessMonitorIntervalSeconds = false;
        }

        /// <summary>
        /// INIファイルを再読込み
        /// </summary>
        public static void Refresh()
        {
            if (s_INIFile.Refresh())
                Reload();
        }

        /// <summary>
        /// INIファイルへの保存
        /// </summary>
        public static void Save()
        {
            List<string> paramList = new List<string>();

            // nameパラメータ
            INIFile[c_ProcessNames].ParamList.Clear();
            // The old parameters are cleared first and the whole list is rebuilt from the current
            // entries, in array order.
            foreach (INIProcessName iniProcessName in s_INIProcessNames)
            {
                paramList.Add(iniProcessName.CSVString);
            }
            INIFile[c_ProcessNames].ParamList = paramList;

            // ProcessMonitorIntervalSeconds
            if (s_UpdatedProcessMonitorIntervalSeconds)
            {
                INIFile[c_ProcessMonitorIntervalSeconds].SetIntSingleValue(s_ProcessMonitorIntervalSeconds);
            }

            // Writes the file once both keys are updated; the flag is cleared only after this call
            // returns.
            s_INIFile.Save(UCSw.UCSEnvironments.SystemCD);

            // ClearUpdate
            doClearUpdate();
        }
        #endregion
    }
}
