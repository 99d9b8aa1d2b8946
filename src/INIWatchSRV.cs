/*
 * Reads and writes the watch service's INI settings and its watch-task rows. INIWatchSRV loads
 * startup waits, the watch interval, exception handling, event-log watch options, raw task and
 * event-raising rows and a message-merge interval from an INIFile. It keeps an updated flag for
 * each of its four editable settings, so Save writes back only those that changed before saving
 * the file and then the task collection. INIWatchTask converts one task row to and from an
 * 8-column CSV string, checking every column and deriving some values from the module type and
 * watch type. InstallTask, FoundINIWatchTask and UninstallTask add, find and remove tasks by
 * TaskCD in the INIWatchTasks list, and these changes stay in memory until Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Common;
using System.IO;

namespace lorrevia.com.UCS.Watch
{
    /// <summary>
    /// UCSWatchSrvINIファイル INIWatchTask
    /// </summary>
    public class INIWatchTask
    {
        /// <summary>
        /// Module種別
        /// </summary>
        public enum ModuleTypeCode
        {
            /// <summary>
            /// 実行ファイル
            /// </summary>
            EXE = 10,
            /// <summary>
            /// dll
            /// </summary>
            DLL = 20
        }
        /// <summary>
        /// 変更後 WatchDLLType・WatchType
        /// UCSWatchTaskBoxで利用しており、開発済/未着手・Categorizeの分類が記載されているので参照すること。
        /// </summary>
        public enum WatchDLLTypeCode
        {
            /// <summary>
            /// ping監視
            /// </summary>
            UCSPingWatch = 10 ,
            /// <summary>
            /// http監視
            /// </summary>
            UCSHttpWatch = 11 ,
            /// <summary>
            /// アクセス先のポート監視
            /// </summary>
            UCSTCPPortWatch = 12,
            /// <summary>
            /// Service監視
            /// </summary>
            UCSServiceWatch = 20,
            /// <summary>
            /// Process監視
            /// </summary>
            UCSProcessWatch = 21,
            /// <summary>
            /// ディスク空容量監視
            /// </summary>
            UCSDiskSpaceWatch = 30,
            /// <summary>
            /// ドライブビジー監視
            /// </summary>
            UCSDiskBusyWatch = 31,
            /// <summary>
            /// CPU負荷監視
            /// </summary>
            UCSCPUBusyWatch = 40,
            /// <summary>
            /// Memory監視
            /// </summary>
            UCSMemoryWatch = 50,
            /// <summary>
            /// ネットワーク負荷監視
            /// </summary>
            UCSNetworkBusyWatch = 60,
            /// <summary>
            /// テキストログ監視
            /// </summary>
            UCSTextLogWatch = 70,
            /// <summary>
            /// SQL Server 監視
            /// </summary>
            UCSSQLServerWatch = 80,
            /// <summary>
            /// カスタム）パフォーマンスモニター監視
            /// </summary>
            UCSPerformanceMonitorWatch = 90,
        }
        /// <summary>
        /// Owner collection. Only the constructors set it, and nothing changes it afterwards.
        /// </summary>
        private INIWatchTasks m_Parent;
        private string m_TaskCD;
        private string m_TaskName;
        /// <summary>
        /// Decides what the shared fourth CSV column means: a file path for EXE, a watch type
        /// number otherwise.
        /// </summary>
        private ModuleTypeCode m_ModuleType;
        private string m_ModulePath;
        private WatchDLLTypeCode m_WatchDLLType;
        private int m_IntervalSeconds;
        private bool m_UseReturnCodeCheck;
        /// <summary>
        /// Return codes treated as normal when UseReturnCodeCheck is true. It is empty after
        /// parsing a row that has the check off.
        /// </summary>
        private List<int> m_NormalCodeList;
        private int m_MaximumRuntimeSeconds;

        /// <summary>
        /// 正常終了の戻り値
        /// </summary>
        public const int ReturnCodeZero = 0;

        /// <summary>
        /// The exact column count a row must have; the setter rejects any other count.
        /// </summary>
        private const int c_BSTRXItemCount = 8; // Ver.1.2.0

        private const int c_TaskCD_Index = 0;
        private const int c_TaskName_Index = 1;
        private const int c_ModuleType_Index = 2;
        /// <summary>
        /// ModulePath and WatchDLLType share column 3, and ModuleType decides which one is written
        /// or read.
        /// </summary>
        private const int c_ModulePath_Index = 3;
        private const int c_WatchDLLType_Index = 3;
        private const int c_IntervalSeconds_Index = 4;
        private const int c_UseReturnCodeCheck_Index = 5;
        private const int c_NormalCodeList_Index = 6;
        private const int c_MaximumRuntimeSeconds_Index = 7; // Ver.1.2.0

        /// <summary>
        /// Parent
        /// </summary>
        public INIWatchTasks Parent { get { return m_Parent; } }

        /// <summary>
        /// TaskCD
        /// </summary>
        public string TaskCD { get { return m_TaskCD; } set { m_TaskCD = value; } }
        /// <summary>
        /// TaskName
        /// </summary>
        public string TaskName { get { return m_TaskName; } set { m_TaskName = value; } }
        /// <summary>
        /// ModuleType
        /// </summary>
        public ModuleTypeCode ModuleType { get { return m_ModuleType; } set { m_ModuleType = value; } }
        /// <summary>
        /// ModulePath
        /// </summary>
        public string ModulePath { get { return m_ModulePath; } set { m_ModulePath = value; } }
        /// <summary>
        /// WatchDLLType。v1.2.0で、Module名から変更になっている。
        /// </summary>
        public WatchDLLTypeCode WatchDLLType { get { return m_WatchDLLType; } set { m_WatchDLLType = value; } }
        /// <summary>
        /// WatchIntervalSeconds
        /// </summary>
        public int IntervalSeconds { get { return m_IntervalSeconds; } set { m_IntervalSeconds = value; } }

        /// <summary>
        /// UseReturnCodeCheck
        /// </summary>
		public bool UseReturnCodeCheck { get { return m_UseReturnCodeCheck; } set { m_UseReturnCodeCheck = value; } }
        /// <summary>
        /// NormalCodeList
        /// </summary>
		public List<int> NormalCodeList { get { return m_NormalCodeList; } set { m_NormalCodeList = value; } }
        /// <summary>
        /// MaximumRuntimeSeconds
        /// </summary>
        public int MaximumRuntimeSeconds { get { return m_MaximumRuntimeSeconds; } set { m_MaximumRuntimeSeconds = value; } }

        /// <summary>
        /// CSV文字列読み書き
        /// </summary>
        public string CSVString
        {
            get
            {
                // The return-code list is itself a CSV string nested in one column. A list of 0
                // and 1 is stored as the Plain form of a two-item CSV inside the outer row.
                CSV la_CSV = new CSV(c_BSTRXItemCount);
                la_CSV[c_TaskCD_Index] = m_TaskCD;
                la_CSV[c_TaskName_Index] = m_TaskName;
                la_CSV[c_ModuleType_Index] = ((int)m_ModuleType).ToString();
                // Only one of the path or the watch type is written. Reading an EXE row sets
                // WatchDLLType to UCSPingWatch, and reading a DLL row empties ModulePath.
                if (m_ModuleType == ModuleTypeCode.EXE)
                {
                    la_CSV[c_ModulePath_Index] = m_ModulePath;
                }
                else
                {
                    la_CSV[c_WatchDLLType_Index] = ((int)m_WatchDLLType).ToString();
                }
                la_CSV[c_IntervalSeconds_Index] = m_IntervalSeconds.ToString();
                la_CSV[c_UseReturnCodeCheck_Index] = m_UseReturnCodeCheck.ToString();
                // Written whether or not UseReturnCodeCheck is on; the setter ignores this column
                // when the check is off.
                CSV la_SubCSV = new CSV(m_NormalCodeList.Count);
                for (int la_Index = 0; la_Index < m_NormalCodeList.Count; la_Index++)
                {
                    la_SubCSV[la_Index] = m_NormalCodeList[la_Index].ToString();
                }
                la_CSV[c_NormalCodeList_Index] = la_SubCSV.Plain;
                la_CSV[c_MaximumRuntimeSeconds_Index] = m_MaximumRuntimeSeconds.ToString();
                return la_CSV.Plain;
            }
            set
            {
                CSV la_CSV;
                try
                {
                    // A UserException from CSV parsing is replaced by one with a fixed message;
                    // other exceptions pass through unchanged.
                    la_CSV = new CSV(value);
                }
                catch (UserException)
                {
                    throw new UserException("WatchTask Error --- CSV Format");
                }
                catch
                {
                    throw;
                }
                // Rows must have exactly 8 columns. The event-raising row, by contrast, accepts
                // shorter forms.
                if (la_CSV.Items.Length != c_BSTRXItemCount)
                {
                    throw new UserException("WatchTask Error --- Invalid CSV Item Count");
                }
                m_TaskCD = la_CSV[c_TaskCD_Index];
                if (m_TaskCD.Length == 0)
                {
                    throw new UserException("WatchTask Error --- Invalid TaskCD");
                }
                m_TaskName = la_CSV[c_TaskName_Index];
                if (m_TaskName.Length == 0)
                {
                    throw new UserException("WatchTask Error --- Invalid TaskName");
                }
                // int.Parse throws FormatException for non-numeric text, and the cast keeps any
                // integer. Every value other than 10 (EXE) takes the DLL branch.
                m_ModuleType = (ModuleTypeCode)int.Parse(la_CSV[c_ModuleType_Index]);
                if (m_ModuleType == ModuleTypeCode.EXE)
                {
                    m_ModulePath = la_CSV[c_ModulePath_Index];
                    if (m_ModulePath.Length == 0)
                    {
                        throw new UserException("WatchTask Error --- Invalid ModulePath");
                    }
                    // The EXE path must name a file that exists when the row is parsed, so loading
                    // depends on the file system at that moment.
                    if (!new FileInfo(m_ModulePath).Exists)
                    {
                        throw new UserException("WatchTask Error --- ModulePath Not Found");
                    }
                    // 移行対応
                    m_WatchDLLType = WatchDLLTypeCode.UCSPingWatch; // v1.2.0からは、WatchDLLTypeに記載。
                }
                else
                {
                    // Parsed the same way as the module type: non-numeric text raises
                    // FormatException, and any integer is kept.
                    m_WatchDLLType = (WatchDLLTypeCode)int.Parse(la_CSV[c_WatchDLLType_Index]);
                    m_ModulePath = string.Empty;
                }
                if (!int.TryParse(la_CSV[c_IntervalSeconds_Index], out m_IntervalSeconds))
                {
                    throw new UserException("WatchTask Error --- Invalid IntervalSeconds Charactor");
                }
                if (!bool.TryParse(la_CSV[c_UseReturnCodeCheck_Index], out m_UseReturnCodeCheck))
                {
                    throw new UserException("WatchTask Error --- Invalid UseReturnCodeCheck Charactor");
                }
                // The list is rebuilt on every parse. When the check is off it stays empty, and
                // the stored codes are not read.
                m_NormalCodeList = new List<int>();
                if (m_UseReturnCodeCheck)
                {
                    CSV la_Normals;
                    try
                    {
                        la_Normals = new CSV(la_CSV[c_NormalCodeList_Index]);
                    }
                    catch (UserException)
                    {
                        throw new UserException("WatchTask Error --- Invalid NormalCodes CSV Format");
                    }
                    catch
                    {
                        throw;
                    }
                    // With the check on, at least one code is required. Each item must parse as an
                    // int, or the exception message names the text that failed.
                    if (la_Normals.Items.Length == 0)
                    {
                        throw new UserException("WatchTask Error --- Invalid NormalCodesCSV Item Count");
                    }
                    foreach (string la_String in la_Normals.Items)
                    {
                        int la_Value;
                        if (!int.TryParse(la_String, out la_Value))
                        {
                            throw new UserException("WatchTask Error --- Invalid NormalCode Charactor " + la_String);
                        }
                        m_NormalCodeList.Add(la_Value);
                    }
                }
                // Parsed for every module type; the value may still be raised below.
                if (!int.TryParse(la_CSV[c_MaximumRuntimeSeconds_Index], out m_MaximumRuntimeSeconds))
                {
                    throw new UserException("WatchTask Error --- Invalid MaximumRuntimeSeconds Charactor");
                }

                // For DLL tasks of the CPU busy, disk busy, disk space and memory types, the
                // interval in the row is replaced by the static WatchIntervalSeconds of the
                // matching settings class. For performance monitoring it comes from the
                // GetInstance result. Other types keep the row value.
                if (this.m_ModuleType == INIWatchTask.ModuleTypeCode.DLL)
                {
                    if (this.m_WatchDLLType == WatchDLLTypeCode.UCSCPUBusyWatch)
                    {
                        this.m_IntervalSeconds = INICPUBusyWatch.WatchIntervalSeconds;
                    }
                    else if (this.m_WatchDLLType == WatchDLLTypeCode.UCSDiskBusyWatch)
                    {
                        this.m_IntervalSeconds = INIDiskBusyWatch.WatchIntervalSeconds;
                    }
                    else if (this.m_WatchDLLType == WatchDLLTypeCode.UCSDiskSpaceWatch)
                    {
                        this.m_IntervalSeconds = INIDiskSpaceWatch.WatchIntervalSeconds;
                    }
                    else if (this.m_WatchDLLType == WatchDLLTypeCode.UCSMemoryWatch)
                    {
                        this.m_IntervalSeconds = INIMemoryWatch.WatchIntervalSeconds;
                    }
                    else if (this.m_WatchDLLType == WatchDLLTypeCode.UCSPerformanceMonitorWatch)
                    {
                        lorrevia.com.UCS.Customize.INIPerformanceMonitorWatch la_PerfINIWatch = lorrevia.com.UCS.Customize.INIPerformanceMonitorWatch.GetInstance();
                        this.m_IntervalSeconds = la_PerfINIWatch.WatchIntervalSeconds;
                    }
                }

                // Keeps the maximum runtime at least as long as the interval. When it is smaller,
                // it becomes 1.5 times the interval using integer division: an interval of 300
                // gives 450, and 15 gives 22.
                if (m_MaximumRuntimeSeconds < m_IntervalSeconds)
                {
                    // 最大実行時間未満ならば、変更しておく。
                    m_MaximumRuntimeSeconds = m_IntervalSeconds * 15 / 10;
                }
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public INIWatchTask(INIWatchTasks inINIWatchTasks)
        {
            // The defaults describe an EXE task with no path, a 300-second interval, the
            // return-code check on with 0 as the only normal code, and a 150-second maximum
            // runtime. They bypass the setter's adjustment, which would raise 150 to 450 for this
            // interval. TaskName is left null.
            m_Parent = inINIWatchTasks;
            m_TaskCD = string.Empty;
            m_ModuleType = ModuleTypeCode.EXE;
            m_ModulePath = string.Empty;
            m_WatchDLLType = WatchDLLTypeCode.UCSPingWatch;
            m_IntervalSeconds = 300;
            m_UseReturnCodeCheck = true;
            m_NormalCodeList = new List<int>();
            m_NormalCodeList.Add(ReturnCodeZero);
            m_MaximumRuntimeSeconds = 150;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public INIWatchTask(INIWatchTasks inINIWatchTasks , string inCSVString)
        {
            // The parent is assigned first. Every other field comes from the CSV setter, which
            // throws on an invalid row.
            m_Parent =inINIWatchTasks;
            CSVString = inCSVString;
        }
    }
    /// <summary>
    /// UCSWatchSrvINIファイル
    /// </summary>
    public class INIWatchSRV
    {
        /// <summary>
        /// INIファイル名
        /// </summary>
        public const string c_FileName = "UCSWatchSRV.ini";

        /// <summary>
        /// The INI file, opened by the constructors, read by doLoad and written by Save.
        /// </summary>
        INIFile m_INIFile;
        /// <summary>
        /// INIファイル本体
        /// </summary>
        public INIFile INIFile { get { return m_INIFile; } }

        /// <summary>
        /// Each editable setting has a key constant, a value field and an updated flag. The setter
        /// raises the flag only when the value actually changes, and Save writes only flagged keys.
        /// </summary>
        private const string c_ServiceStartWaitSeconds_Boot = "ServiceStartWaitSeconds_Boot";
        private int m_ServiceStartWaitSeconds_Boot;
        private bool m_UpdatedServiceStartWaitSeconds_Boot;
        /// <summary>
        /// 起動-各監視タスクが、まともに動くようになるまで何秒かかるか？
        /// </summary>
        public int ServiceStartWaitSeconds_Boot
        {
            get { return m_ServiceStartWaitSeconds_Boot; }
            set { if (m_ServiceStartWaitSeconds_Boot != value) { m_ServiceStartWaitSeconds_Boot = value; m_UpdatedServiceStartWaitSeconds_Boot = true; } }
        }

        private const string c_ServiceStartWaitSeconds_Quick = "ServiceStartWaitSeconds_Quick";
        private int m_ServiceStartWaitSeconds_Quick;
        private bool m_UpdatedServiceStartWaitSeconds_Quick;
        /// <summary>
        /// リブート-各監視タスクが、まともに動くようになるまで何秒かかるか？
        /// </summary>
        public int ServiceStartWaitSeconds_Quick
        {
            get { return m_ServiceStartWaitSeconds_Quick; }
            set { if (m_ServiceStartWaitSeconds_Quick != value) { m_ServiceStartWaitSeconds_Quick = value; m_UpdatedServiceStartWaitSeconds_Quick = true; } }
        }

        private const string c_ServiceWatchIntervalSeconds = "ServiceWatchIntervalSeconds";
        private int m_ServiceWatchIntervalSeconds;
        private bool m_UpdatedServiceWatchIntervalSeconds;
        /// <summary>
        /// 監視スレッドの実行間隔（UCSWatchSRVで生成する各監視スレッドはこの間にしか実行しない）。
        /// </summary>
        public int ServiceWatchIntervalSeconds
        {
            get { return m_ServiceWatchIntervalSeconds; }
            set
            {
                if (m_ServiceWatchIntervalSeconds != value) { m_ServiceWatchIntervalSeconds = value; m_UpdatedServiceWatchIntervalSeconds = true; }
            }
        }

        /// <summary>
        /// Key whose raw parameter lines become WatchTaskStrings.
        /// </summary>
        private const string c_WatchTasks = "WatchTasks";
        /// <summary>
        /// （UCSWatchSRV内部利用）監視タスク一覧。
        /// </summary>
        internal string[] WatchTaskStrings { get; private set; }
        /// <summary>
        /// 監視タスク一覧。
        /// </summary>
        public INIWatchTasks INIWatchTasks { get; private set; }

        private const string c_IgnoreWatchException = "IgnoreWatchException";
        private bool m_IgnoreWatchException;
        private bool m_UpdatedIgnoreWatchException;
        /// <summary>
        /// デバッグ側：監視スレッドの例外を無視するか？
        /// </summary>
        public bool IgnoreWatchException
        {
            get { return m_IgnoreWatchException; }
            set { if (m_IgnoreWatchException != value) { m_IgnoreWatchException = value; m_UpdatedIgnoreWatchException = true; } }
        }

        /// <summary>
        /// The event-log settings from here on are read-only: doLoad reads them, but Save never
        /// writes them back.
        /// </summary>
        private const string c_EnableEventLogWatch = "EnableEventLogWatch"; // EventID監視
        private bool m_EnableEventLogWatch;
        /// <summary>
        /// （内部利用）
        /// </summary>
        internal bool EnableEventLogWatch { get { return m_EnableEventLogWatch; } }
        /// <summary>
        /// （内部利用）
        /// </summary>
        private const string c_SelectEventLog_MyComputer = "SelectEventLog_MyComputer"; // EventID監視
        private bool m_SelectEventLog_MyComputer;
        /// <summary>
        /// （内部利用）
        /// </summary>
        internal bool SelectEventLog_MyComputer { get { return m_SelectEventLog_MyComputer; } }
        /// <summary>
        /// （内部利用）
        /// </summary>
        private const string c_SelectEventLog_TargetComputerName = "SelectEventLog_TargetComputerName"; // EventID監視
        private string m_SelectEventLog_TargetComputerName;
        /// <summary>
        /// （内部利用）
        /// </summary>
        internal string SelectEventLog_TargetComputerName { get { return m_SelectEventLog_TargetComputerName; } }
        /// <summary>
        /// （内部利用）
        /// </summary>
        private const string c_EnforceOldEventLogWatch = "EnforceOldEventLogWatch"; // 2018/3/29 EventLog API変更対応
        private bool m_EnforceOldEventLogWatch;
        /// <summary>
        /// （内部利用）
        /// </summary>
        internal bool EnforceOldEventLogWatch { get { return m_EnforceOldEventLogWatch; } }
        /// <summary>
        /// （内部利用） Eventログ発行設定
        /// </summary>
        internal string[] WatchEventRaisings { get { return m_WatchEventRaisings; } }
        private const string c_WatchEventRaisings = "WatchEventRaisings"; // EventID監視
        /// <summary>
        /// Raw rows for event-raising settings, kept as strings and not parsed in this class.
        /// </summary>
        private string[] m_WatchEventRaisings;
        /// <summary>
        /// （内部利用）
        /// </summary>
        private const string c_WatchEventShrinkMessageMilliSeconds = "WatchEventShrinkMessageMilliSeconds"; // 2018/05/07 ULTRAのInterval削除に伴って追加
        /// <summary>
        /// Loaded with a passed default of 5000 milliseconds.
        /// </summary>
        private int m_WatchEventShrinkMessageMilliSeconds;
        /// <summary>
        /// （内部利用）
        /// </summary>
        internal int WatchEventShrinkMessageMilliSeconds { get { return m_WatchEventShrinkMessageMilliSeconds; } }


        /// <summary>
        /// INIファイルがインストールされているか？
        /// </summary>
        public static bool ExistsFile()
        {
            // Looks only in the standard folder, even when an instance was loaded from another
            // folder through the path constructor.
            return File.Exists(Path.Combine(INISystem.INIFileFolderPath, c_FileName));
        }

        /// <summary>
        /// コンストラクタ、標準のパスからロード処理。
        /// </summary>
        public INIWatchSRV()
        {
            // Both constructors open the file and then load every setting right away.
            m_INIFile = new INIFile(INISystem.INIFileFolderPath, c_FileName, false);
            doLoad();
        }

        /// <summary>
        /// コンストラクタ、指定パスからロード処理。
        /// </summary>
        public INIWatchSRV(string inFolderPath)
        {
            m_INIFile = new INIFile(inFolderPath,  c_FileName, false);
            doLoad();
        }

        private void doLoad()
        {
            // The arguments are the defaults passed to the INIFile getters: 60 and 10 seconds for
            // the two startup waits and 15 seconds for the watch interval.
            m_ServiceStartWaitSeconds_Boot = m_INIFile[c_ServiceStartWaitSeconds_Boot].GetIntSingleValue(60);
            m_ServiceStartWaitSeconds_Quick = m_INIFile[c_ServiceStartWaitSeconds_Quick].GetIntSingleValue(10);
            m_ServiceWatchIntervalSeconds = m_INIFile[c_ServiceWatchIntervalSeconds].GetIntSingleValue(15);
            
            // Passed default is true.
            m_IgnoreWatchException = m_INIFile[c_IgnoreWatchException].GetBoolSingleValue(true);

            // Each parameter line is kept as an unparsed string.
            WatchTaskStrings = m_INIFile[c_WatchTasks].Params;

            // EventID監視
            m_EnableEventLogWatch = m_INIFile[c_EnableEventLogWatch].GetBoolSingleValue(true);
            m_SelectEventLog_MyComputer = m_INIFile[c_SelectEventLog_MyComputer].GetBoolSingleValue(true);
            m_SelectEventLog_TargetComputerName = m_INIFile[c_SelectEventLog_TargetComputerName].GetStringSingleValue(string.Empty);
            m_EnforceOldEventLogWatch = m_INIFile[c_EnforceOldEventLogWatch].GetBoolSingleValue(false);

            m_WatchEventRaisings = m_INIFile[c_WatchEventRaisings].Params;

            // Ver1.2.0.0 2018/05/07 頻発イベントを1通のメールに纏める
            m_WatchEventShrinkMessageMilliSeconds = m_INIFile[c_WatchEventShrinkMessageMilliSeconds].GetIntSingleValue(5000);

            // The task collection is created last, with this instance as its owner, after every
            // setting is read. The updated flags are then cleared, so a fresh load counts as
            // unchanged.
            INIWatchTasks = new INIWatchTasks(this);
            doClearUpdate();
        }

        private void doClearUpdate()
        {
            m_UpdatedServiceStartWaitSeconds_Boot = false;
            m_UpdatedServiceStartWaitSeconds_Quick = false;
            m_UpdatedServiceWatchIntervalSeconds = false;
            m_UpdatedIgnoreWatchException = false;
        }

        /// <summary>
        /// 保存
        /// </summary>
        public void Save()
        {
            // Writes only the settings changed through their setters since the last load or save.
            // The event-log settings and raw row arrays are never written here.
            if (m_UpdatedServiceStartWaitSeconds_Boot) { m_INIFile[c_ServiceStartWaitSeconds_Boot].SetIntSingleValue(m_ServiceStartWaitSeconds_Boot); }
            if (m_UpdatedServiceStartWaitSeconds_Quick) { m_INIFile[c_ServiceStartWaitSeconds_Quick].SetIntSingleValue(m_ServiceStartWaitSeconds_Quick); }
            if (m_UpdatedServiceWatchIntervalSeconds) { m_INIFile[c_ServiceWatchIntervalSeconds].SetIntSingleValue(m_ServiceWatchIntervalSeconds); }
            
            if (m_UpdatedIgnoreWatchException) { m_INIFile[c_IgnoreWatchException].SetBoolSingleValue(m_IgnoreWatchException); }
            
            // The INI file is saved before the task collection. The updated flags are cleared only
            // after both succeed, so an exception from either leaves them set.
            m_INIFile.Save(UCSEnvironments.SystemCD);
            // INIWatchTaskもSaveコマンドを提供
            INIWatchTasks.Save();

            doClearUpdate();
        }
        // UCSインストーラーからのメソッド追加
        /// <summary>
        ///  UCSWatchTask追加を行うためのメソッドです。
        /// </summary>
        /// <param name="inINIWatchTask"> 追加するINIWatchTask </param>
        public void InstallTask(INIWatchTask inINIWatchTask) 
        {
            // Inserts or updates by TaskCD. A new code appends the given object itself. An
            // existing code copies every field onto the stored object, which keeps its own Parent.
            INIWatchTask la_INIWatchTask = FoundINIWatchTask(inINIWatchTask.TaskCD);
            if (la_INIWatchTask ==  null) 
            {
                INIWatchTasks.INIWatchTaskList.Add(inINIWatchTask);
            } 
            else 
            {
                la_INIWatchTask.TaskCD               = inINIWatchTask.TaskCD;
                la_INIWatchTask.TaskName             = inINIWatchTask.TaskName;
                la_INIWatchTask.ModuleType           = inINIWatchTask.ModuleType;
                la_INIWatchTask.ModulePath           = inINIWatchTask.ModulePath;
                la_INIWatchTask.WatchDLLType         = inINIWatchTask.WatchDLLType;
                la_INIWatchTask.IntervalSeconds      = inINIWatchTask.IntervalSeconds;
                la_INIWatchTask.UseReturnCodeCheck   = inINIWatchTask.UseReturnCodeCheck;
                // The list is assigned by reference, so the stored task and the given task then
                // share one List instance.
                la_INIWatchTask.NormalCodeList       = inINIWatchTask.NormalCodeList;
                la_INIWatchTask.MaximumRuntimeSeconds= inINIWatchTask.MaximumRuntimeSeconds;
            }

        }

        // UCSインストーラーからのメソッド追加
        /// <summary>
        /// UCSWatchTaskを指定したTaskCDによって検索し、存在するかどうかを返すメソッド、
        /// INIファイルの中に存在するかで行います。 
        /// </summary>
        /// <param name="inTaskCD"> 取得したいINIWatchTaskのTaskCD</param>
        /// <returns>見つかれば該当するINIWatchTask、見つからなかったら null</returns>
        public INIWatchTask FoundINIWatchTask(string inTaskCD) 
        {
            // Scans the list in order, comparing with case-sensitive ordinal string equality.
            // Returns the first task with the code, or null when none matches or the list is
            // empty.
            foreach (INIWatchTask la_INIWatchTask in INIWatchTasks.INIWatchTaskList) 
            {
                
                if (la_INIWatchTask.TaskCD == inTaskCD) 
                {
                    return la_INIWatchTask;
                }
                
            }
            return null;

        }

        // UCSインストーラーからのメソッド追加
        /// <summary>
        ///  UCSWatchTaskの削除を行うためのメソッドです。
        /// </summary>
        /// <param name="inTaskCD"> 削除するINIWatchTaskのTaskCD </param>
        public void UninstallTask(string inTaskCD) 
        {
            // Removes only the first task with the code and does nothing if none exists. As with
            // InstallTask, the change stays in memory until Save.
            INIWatchTask la_INIWatchTask = FoundINIWatchTask(inTaskCD);
            if (la_INIWatchTask != null)
            {
                INIWatchTasks.INIWatchTaskList.Remove(la_INIWatchTask);
            }
 
        }

    }
}
