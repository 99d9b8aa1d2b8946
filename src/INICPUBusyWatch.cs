/*
 * Holds the CPU busy watch settings in static fields read from an INI file in the system INI
 * folder, with one updated flag per setting. The static constructor opens the file and loads every
 * key, using a default where a key is missing. Setters flag a change only when the value differs,
 * except the CPU name list, which is flagged on every assignment. Refresh reloads when the file
 * object reports it must, and Save writes back only the flagged keys, saves the file, then clears
 * the flags. A reload discards property changes that were not yet saved.
 */
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Common;

namespace lorrevia.com.UCS.Watch
{
    public class INICPUBusyWatch
    {
        //**************************************************************
        // Const
        //**************************************************************
        // ファイルの名前
        public const string c_FileName = "UCSCPUBusyWatch.ini";

        //**************************************************************
        // Static Field
        //**************************************************************
        // ファイル
        private static INIFile s_INIFile;

        /// <summary>
        /// Each c_ constant is the INI key for the field below it, and each s_Updated flag marks
        /// that field as changed since the last Load or Save.
        /// </summary>
        private const string c_Automatic = "Automatic";                       // 自動作成
        private static bool s_Automatic;                                      //  自動作成
        private static bool s_UpdatedAutomatic;                               //  更新されたか

        private const string c_Average = "Average";                           //  平均をとるか
        private static bool s_Average;
        private static bool s_UpdatedAverage;                                 //  更新されたか

        private const string c_CPUNames = "CPUNames";                         // インスタンス名
        private static string[] s_CPUNames;                                   //  に入っているもの
        private static bool s_UpdatedCPUNames;                                //  更新されたか

        private const string c_AverageInstanceName = "AverageInstanceName";   // インスタンス名
        private static string s_AverageInstanceName;                          //  平均対象のインスタンス名
        private static bool s_UpdatedAverageInstanceName;                     //  更新されたか

        private const string c_WatchIntervalSeconds = "WatchIntervalSeconds"; // 監視間隔[Sec]
        private static int s_WatchIntervalSeconds;                            //  60
        private static bool s_UpdatedWatchIntervalSeconds;                    //  更新されたか

        private const string c_WriteMonitorIntervalSeconds = "WriteMonitorIntervalSeconds"; // 書き込み間隔[Sec]
        private static int s_WriteMonitorIntervalSeconds;                     //  900
        private static bool s_UpdatedWriteMonitorIntervalSeconds;             //  更新されたか

        private const string c_WriteMonitorIntervalSeconds_Short = "WriteMonitorIntervalSeconds_Short";     // 書き込み間隔[Sec]ショート
        private static int s_WriteMonitorIntervalSeconds_Short;               //  300
        private static bool s_UpdatedWriteMonitorIntervalSeconds_Short;       //  更新されたか

        private const string c_WriteMonitorShortIntervalOutputNumber = "WriteMonitorShortIntervalOutputNumber";    //  ショート出力回数
        private static int s_WriteMonitorShortIntervalOutputNumber;           //  5
        private static bool s_UpdatedWriteMonitorShortIntervalOutputNumber;     //  更新されたか

        //**************************************************************
        // Static Property
        //**************************************************************
        // ファイル
        public static INIFile INIFile { get { return s_INIFile; } }

        // 自動作成
        public static bool Automatic
        { 
            get { return s_Automatic; }
            set
            {
                // Assigning the current value leaves the flag unchanged, so Save does not rewrite
                // a key that only received its own value.
                if (s_Automatic != value)
                {
                    s_Automatic = value;
                    s_UpdatedAutomatic = true;
                }
            }
        }

        // 平均をとるか
        public static bool Average
        {
            get { return s_Average; }
            set
            {
                if (s_Average != value)
                {
                    s_Average = value;
                    s_UpdatedAverage = true;
                }
            }
        }

        // インスタンス名
        public static string[] CPUNames 
        { 
            get { return s_CPUNames; }
            set
            {
                    // There is no comparison here: any assignment, even of the same array, flags
                    // the list, and Save then replaces the key's whole parameter list.
                    s_CPUNames = value;
                    s_UpdatedCPUNames = true;
            }
        }

        // 平均をとるインスタンス
        public static string AverageInstanceName
        { 
            get { return s_AverageInstanceName; }
            set
            {
                // C# compares strings by content, so assigning an equal string does not flag a
                // change.
                if (s_AverageInstanceName != value)
                {
                    s_AverageInstanceName = value;
                    s_UpdatedAverageInstanceName = true;
                }
            }
        }

        // モニタデータに表示する名前
        public static string AverageInstanceName4MonitorData
        {
            // Returns the key-name constant, the text Average, not the configured
            // AverageInstanceName value such as _Total.
            get { return c_Average; }
        }

        // 監視間隔[Sec]
        public static int WatchIntervalSeconds
        { 
            get { return s_WatchIntervalSeconds; }
            set
            {
                if (s_WatchIntervalSeconds != value)
                {
                    s_WatchIntervalSeconds = value;
                    s_UpdatedWatchIntervalSeconds = true;
                }
            }
        }

        // 書き込み間隔[Sec]
        public static int WriteMonitorIntervalSeconds
        { 
            get { return s_WriteMonitorIntervalSeconds; }
            set
            {
                if (s_WriteMonitorIntervalSeconds != value)
                {
                    // Intervals are stored in seconds exactly as given; there is no range check,
                    // so zero or negative values pass through to the file.
                    s_WriteMonitorIntervalSeconds = value;
                    s_UpdatedWriteMonitorIntervalSeconds = true;
                }
            }
        }

        // 書き込み間隔ショート
        public static int WriteMonitorIntervalSeconds_Short
        {
            get { return s_WriteMonitorIntervalSeconds_Short; }
            set
            {
                if (s_WriteMonitorIntervalSeconds_Short != value)
                {
                    s_WriteMonitorIntervalSeconds_Short = value;
                    s_UpdatedWriteMonitorIntervalSeconds_Short = true;
                }
            }
        }

        // ショート出力回数
        public static int WriteMonitorShortIntervalOutputNumber
        {
            get { return s_WriteMonitorShortIntervalOutputNumber; }
            set
            {
                if (s_WriteMonitorShortIntervalOutputNumber != value)
                {
                    s_WriteMonitorShortIntervalOutputNumber = value;
                    s_UpdatedWriteMonitorShortIntervalOutputNumber = true;
                }
            }
        }

        //**************************************************************
        // Constructor
        //**************************************************************
        static INICPUBusyWatch()
        {
            // The static constructor runs once, before any member is first used, so every property
            // already holds values loaded from the file.
            s_INIFile = new INIFile(INISystem.INIFileFolderPath, c_FileName, false);
            Load();
        }

        //**************************************************************
        // Method
        //**************************************************************
        // ロード
        static void Load()
        {
            // Missing keys fall back to these defaults: Automatic true, Average false,
            // AverageInstanceName _Total, watch 60 s, write 900 s, short write 300 s and short
            // output count 5.
            s_Automatic = s_INIFile[c_Automatic].GetBoolSingleValue(true);
            s_Average = s_INIFile[c_Average].GetBoolSingleValue(false);                     // 取得なければfalse
            // CPUNames takes the key's raw parameter list and has no default.
            s_CPUNames = s_INIFile[c_CPUNames].Params;
            s_AverageInstanceName = s_INIFile[c_AverageInstanceName].GetStringSingleValue("_Total");
            s_WatchIntervalSeconds = s_INIFile[c_WatchIntervalSeconds].GetIntSingleValue(60);
            s_WriteMonitorIntervalSeconds = s_INIFile[c_WriteMonitorIntervalSeconds].GetIntSingleValue(900);
            s_WriteMonitorIntervalSeconds_Short = s_INIFile[c_WriteMonitorIntervalSeconds_Short].GetIntSingleValue(300);
            s_WriteMonitorShortIntervalOutputNumber = s_INIFile[c_WriteMonitorShortIntervalOutputNumber].GetIntSingleValue(5);

            // Flags are cleared last so that values just read from the file are not treated as
            // pending changes.
            ClearUpdate();
        }

        /// <summary>
        /// Resets all eight updated flags; it runs after Load and after Save.
        /// </summary>
        private static void ClearUpdate()
        {
            s_UpdatedAutomatic = false;
            s_UpdatedAverage = false;
            s_UpdatedCPUNames = false;
            s_UpdatedAverageInstanceName = false;
            s_UpdatedWatchIntervalSeconds = false;
            s_UpdatedWriteMonitorIntervalSeconds = false;
            s_UpdatedWriteMonitorIntervalSeconds_Short = false;
            s_UpdatedWriteMonitorShortIntervalOutputNumber = false;
        }

        // リフレッシュ
        public static void Refresh()
        {
            // 再読み込み必要ならば
            if (s_INIFile.Refresh())
            {
                // Load overwrites every field, including ones changed through setters but not yet
                // saved, and clears their flags. To keep such changes, call Save before Refresh.
                Load();
            }
        }

        // セーブ
        public static void Save()
        {
            // Only keys whose flags are set are written into the INI object; untouched keys keep
            // whatever the file object already holds.
            if (s_UpdatedAutomatic)
            {
                s_INIFile[c_Automatic].SetBoolSingleValue(s_Automatic);
            }
            if (s_UpdatedAverage)
            {
                s_INIFile[c_Average].SetBoolSingleValue(s_Average);
            }
            if(s_UpdatedCPUNames)
            {
                s_INIFile[c_CPUNames].Params = s_CPUNames;  //既存の値を入れ替える。
            }
            if (s_UpdatedAverageInstanceName)
            {
                s_INIFile[c_AverageInstanceName].SetStringSingleValue(s_AverageInstanceName);
            }
            if (s_UpdatedWatchIntervalSeconds)
            {
                s_INIFile[c_WatchIntervalSeconds].SetIntSingleValue(s_WatchIntervalSeconds);
            }
            if (s_UpdatedWriteMonitorIntervalSeconds)
            {
                s_INIFile[c_WriteMonitorIntervalSeconds].SetIntSingleValue(s_WriteMonitorIntervalSeconds);
            }
            if (s_UpdatedWriteMonitorIntervalSeconds_Short)
            {
                s_INIFile[c_WriteMonitorIntervalSeconds_Short].SetIntSingleValue(s_WriteMonitorIntervalSeconds_Short);
            }
            if (s_UpdatedWriteMonitorShortIntervalOutputNumber)
            {
                s_INIFile[c_WriteMonitorShortIntervalOutputNumber].SetIntSingleValue(s_WriteMonitorShortIntervalOutputNumber);
            }

            // The file is saved with the system code. Flags are cleared only after this call
            // returns, so if it throws they stay set and the same keys are written again on the
            // next Save.
            s_INIFile.Save(UCSEnvironments.SystemCD);
            ClearUpdate();
        }

    }
}
