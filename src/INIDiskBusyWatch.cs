/*
 * Keeps the physical disk busy watch settings in static fields loaded from their own INI file,
 * each with an updated flag. Loading happens once in the static constructor and again whenever
 * Refresh finds the file object needs it. Setters flag only real changes, except the disk name
 * list, which is flagged on every assignment. Save copies the flagged values into the file object,
 * saves it with the system code and clears the flags. There is no Average switch; only the
 * instance name used for averaging can be configured.
 */
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Common;

namespace lorrevia.com.UCS.Watch 
{
    public class INIDiskBusyWatch
    {
        //**************************************************************
        // Const
        //**************************************************************
        // ファイルの名前
        public const string c_FileName = "UCSDiskBusyWatch.ini";


        /// <summary>
        /// This is the single INI object created by the static constructor; every getter reads the
        /// cached fields, not this file.
        /// </summary>
        private static INIFile s_INIFile;

        /// <summary>
        /// Each c_ constant is the INI key for the field below it, and each s_Updated flag records
        /// a change since the last Load or Save.
        /// </summary>
        private const string c_Automatic = "Automatic";                       // 自動作成
        private static bool s_Automatic;                                      //  自動作成
        private static bool s_UpdatedAutomatic;                               //  更新されたか

        /// <summary>
        /// The disk name list is stored as the key's parameter list rather than as a single value.
        /// </summary>
        private const string c_PhysicalDiskNames = "PhysicalDiskNames";                         // インスタンス名
        private static string[] s_PhysicalDiskNames;                                   //  に入っているもの
        private static bool s_UpdatedPhysicalDiskNames;                                //  更新されたか

        private const string c_AverageInstanceName = "AverageInstanceName";   // インスタンス名
        private static string s_AverageInstanceName;                          //　平均対象のインスタンス名
        private static bool s_UpdatedAverageInstanceName;                     // 　更新されたか

        private const string c_WatchIntervalSeconds = "WatchIntervalSeconds"; // 監視間隔[Sec]
        private static int s_WatchIntervalSeconds;                            // 　60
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
                if (s_Automatic != value)
                {
                    s_Automatic = value;
                    s_UpdatedAutomatic = true;
                }
            }
        }


        // インスタンス名
        public static string[] PhysicalDiskNames
        {
            get { return s_PhysicalDiskNames; }
            set
            {
                // The list is flagged unconditionally, so even reassigning the same array makes
                // Save replace the whole list.
                s_PhysicalDiskNames = value;
                s_UpdatedPhysicalDiskNames = true;
            }
        }

        // 平均をとるインスタンス
        public static string AverageInstanceName
        {
            get { return s_AverageInstanceName; }
            set
            {
                // Strings compare by content, so assigning an equal string keeps the flag clear.
                if (s_AverageInstanceName != value)
                {
                    s_AverageInstanceName = value;
                    s_UpdatedAverageInstanceName = true;
                }
            }
        }


        // 監視間隔[Sec]
        public static int WatchIntervalSeconds
        {
            get { return s_WatchIntervalSeconds; }
            set
            {
                if (s_WatchIntervalSeconds != value)
                {
                    // The value is taken in seconds with no range check, so zero or negative
                    // values are stored and saved as given.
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
        static INIDiskBusyWatch()
        {
            // Runs once before the first member access, so callers always see values loaded from
            // the file rather than field defaults of zero or false.
            s_INIFile = new INIFile(INISystem.INIFileFolderPath, c_FileName, false);
            Load();
        }

        //**************************************************************
        // Method
        //**************************************************************
        // ロード
        private static void Load()
        {
            // Defaults when a key is absent: Automatic true, AverageInstanceName _Total, watch 60
            // s, write 900 s, short write 300 s and short output count 5. PhysicalDiskNames has no
            // default.
            s_Automatic = s_INIFile[c_Automatic].GetBoolSingleValue(true);
            s_PhysicalDiskNames = s_INIFile[c_PhysicalDiskNames].Params;
            s_AverageInstanceName = s_INIFile[c_AverageInstanceName].GetStringSingleValue("_Total");
            s_WatchIntervalSeconds = s_INIFile[c_WatchIntervalSeconds].GetIntSingleValue(60);
            s_WriteMonitorIntervalSeconds = s_INIFile[c_WriteMonitorIntervalSeconds].GetIntSingleValue(900);
            s_WriteMonitorIntervalSeconds_Short = s_INIFile[c_WriteMonitorIntervalSeconds_Short].GetIntSingleValue(300);
            s_WriteMonitorShortIntervalOutputNumber = s_INIFile[c_WriteMonitorShortIntervalOutputNumber].GetIntSingleValue(5);

            // Clearing the flags after reading keeps loaded values from counting as edits.
            ClearUpdate();
        }

        // リフレッシュ
        public static void Refresh()
        {
            // 再読み込み必要ならば
            if (s_INIFile.Refresh())
            {
                // Reloading replaces every cached field and clears the flags, which drops setter
                // changes not yet saved.
                Load();
            }
        }

        /// <summary>
        /// Resets the seven updated flags; it is used by Load and Save.
        /// </summary>
        private static void ClearUpdate()
        {
            s_UpdatedAutomatic = false;
            s_UpdatedPhysicalDiskNames = false;
            s_UpdatedAverageInstanceName = false;
            s_UpdatedWatchIntervalSeconds = false;
            s_UpdatedWriteMonitorIntervalSeconds = false;
            s_UpdatedWriteMonitorIntervalSeconds_Short = false;
            s_UpdatedWriteMonitorShortIntervalOutputNumber = false;
        }

        // セーブ
        public static void Save()
        {
            // Only flagged keys are touched; the other keys keep the values the file object holds,
            // including any edits made through the INIFile property.
            if (s_UpdatedAutomatic)
            {
                // The bool is written through SingleValue as its ToString text, True or False.
                s_INIFile[c_Automatic].SingleValue = s_Automatic.ToString();    //boolの場合
            }
            if (s_UpdatedPhysicalDiskNames)
            {
                // Names dropped from the array are therefore removed from the key as well.
                s_INIFile[c_PhysicalDiskNames].Params = s_PhysicalDiskNames;  //既存の値を入れ替える。
            }
            if (s_UpdatedAverageInstanceName)
            {
                // The instance name is written through SingleValue as plain text.
                s_INIFile[c_AverageInstanceName].SingleValue = s_AverageInstanceName.ToString();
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

            // Flags are cleared only after the save call returns, so if it throws, the pending
            // keys are written again on the next Save.
            s_INIFile.Save(UCSEnvironments.SystemCD);
            ClearUpdate();
        }

    }
}
