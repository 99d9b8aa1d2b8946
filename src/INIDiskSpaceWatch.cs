/*
 * Holds the disk space watch settings in static fields read from a dedicated INI file: the
 * automatic switch, the drive name list and the interval values. The static constructor opens the
 * file and loads it. Setters mark a setting as changed only when its value differs, while the
 * drive list is marked on every assignment. Save pushes just the changed settings into the file
 * object, writes it with the system code and resets the flags. Refresh reloads the cached fields
 * when the file object reports a reload is needed.
 */
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Common;

namespace lorrevia.com.UCS.Watch
{
    public class INIDiskSpaceWatch
    {
        //**************************************************************
        // Const
        //**************************************************************
        // ファイルの名前
        public const string c_FileName = "UCSDiskSpaceWatch.ini";

        //**************************************************************
        // Static Field
        //**************************************************************
        // ファイル
        private static INIFile s_INIFile;

        /// <summary>
        /// Each c_ constant names the INI key for the field below it, and each s_Updated flag
        /// tracks a change since the last Load or Save.
        /// </summary>
        private const string c_Automatic = "Automatic";                       // 自動作成
        private static bool s_Automatic;                                      //  自動作成
        private static bool s_UpdatedAutomatic;                               //  更新されたか

        /// <summary>
        /// Stored as the key's parameter list, so several drive names can be kept under one key.
        /// </summary>
        private const string c_DriveNames = "DriveNames";                         // インスタンス名
        private static string[] s_DriveNames;                                   //  に入っているもの
        private static bool s_UpdatedDriveNames;                                //  更新されたか

        private const string c_WatchIntervalSeconds = "WatchIntervalSeconds"; // 監視間隔[Sec]
        private static int s_WatchIntervalSeconds;                            //  300
        private static bool s_UpdatedWatchIntervalSeconds;                    //  更新されたか

        private const string c_WriteMonitorIntervalSeconds = "WriteMonitorIntervalSeconds"; // 書き込み間隔[Sec]
        private static int s_WriteMonitorIntervalSeconds;                     //  1800
        private static bool s_UpdatedWriteMonitorIntervalSeconds;             //  更新されたか

        private const string c_WriteMonitorIntervalSeconds_Short = "WriteMonitorIntervalSeconds_Short";     // 書き込み間隔[Sec]ショート
        private static int s_WriteMonitorIntervalSeconds_Short;               //  1800
        private static bool s_UpdatedWriteMonitorIntervalSeconds_Short;       //  更新されたか

        private const string c_WriteMonitorShortIntervalOutputNumber = "WriteMonitorShortIntervalOutputNumber";    //  ショート出力回数
        private static int s_WriteMonitorShortIntervalOutputNumber;           //  0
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
                if (s_Automatic != value)
                {
                    s_Automatic = value;
                    s_UpdatedAutomatic = true;
                }
            }
        }


        // インスタンス名
        public static string[] DriveNames 
        { 
            get { return s_DriveNames; }
            set
            {
                    // There is no equality check: any assignment flags the list, and Save then
                    // replaces the key's whole list.
                    s_DriveNames = value;
                    s_UpdatedDriveNames = true;
            }
        }


        // 監視間隔[Sec]
        public static int WatchIntervalSeconds
        { 
            get { return s_WatchIntervalSeconds; }
            set
            {
                // An equal value leaves the flag clear, so Save leaves that key untouched.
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
                // Counts and intervals are stored as given, with no range check on zero or
                // negative values.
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
        static INIDiskSpaceWatch()
        {
            // Runs once before the class is first used, so loaded values are in place before any
            // property is read.
            s_INIFile = new INIFile(INISystem.INIFileFolderPath, c_FileName, false);
            Load();
        }

        //**************************************************************
        // Method
        //**************************************************************
        // ロード
        private static void Load()
        {
            // Absent keys fall back to these defaults: Automatic true, watch 300 s, write 1800 s,
            // short write 1800 s and short output count 0. DriveNames has no default.
            s_Automatic = s_INIFile[c_Automatic].GetBoolSingleValue(true);
            s_DriveNames = s_INIFile[c_DriveNames].Params;
            s_WatchIntervalSeconds = s_INIFile[c_WatchIntervalSeconds].GetIntSingleValue(300);
            s_WriteMonitorIntervalSeconds = s_INIFile[c_WriteMonitorIntervalSeconds].GetIntSingleValue(1800);
            s_WriteMonitorIntervalSeconds_Short = s_INIFile[c_WriteMonitorIntervalSeconds_Short].GetIntSingleValue(1800);
            s_WriteMonitorShortIntervalOutputNumber = s_INIFile[c_WriteMonitorShortIntervalOutputNumber].GetIntSingleValue(0);

            // Flags are cleared after reading so that loaded values do not count as unsaved edits.
            ClearUpdate();
        }

        // リフレッシュ
        public static void Refresh()
        {
            // 再読み込み必要ならば
            if (s_INIFile.Refresh())
            {
                // Load overwrites all cached fields and clears the flags, so setter changes not
                // yet saved are lost; call Save first to keep them.
                Load();
            }
        }

        /// <summary>
        /// Resets all six updated flags; it runs after Load and after Save.
        /// </summary>
        private static void ClearUpdate()
        {
            s_UpdatedAutomatic = false;
            s_UpdatedDriveNames = false;
            s_UpdatedWatchIntervalSeconds = false;
            s_UpdatedWriteMonitorIntervalSeconds = false;
            s_UpdatedWriteMonitorIntervalSeconds_Short = false;
            s_UpdatedWriteMonitorShortIntervalOutputNumber = false;
        }
        // セーブ
        public static void Save()
        {
            // Each setting is written only when its flag is set; untouched keys are left as the
            // file object holds them.
            if (s_UpdatedAutomatic)
            {
                s_INIFile[c_Automatic].SetBoolSingleValue(s_Automatic);
            }
            if (s_UpdatedDriveNames)
            {
                // Assigning Params swaps in the new array, so drive names missing from it
                // disappear from the key.
                s_INIFile[c_DriveNames].Params = s_DriveNames;  //既存の値を入れ替える。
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

            // The flags are cleared only after this call returns; if it throws, they stay set and
            // the same keys are written again on the next Save.
            s_INIFile.Save(UCSEnvironments.SystemCD);
            ClearUpdate();
        }
    }
}
