/*
 * Converts one ProcessNames entry of the process watch settings between a CSV string and six typed
 * properties. The CSVString getter writes all six items, with the display name Base64-encoded as
 * UTF-8 and the flags as bool.ToString() text. The setter checks the item count, decodes the
 * display name back, parses the flags and fills defaults for trailing items that are missing. The
 * string constructor goes through that setter, so a malformed entry throws BRGc.UserException
 * while being built.
 */
using BRGc = lorrevia.com.Bridge.Common;

namespace lorrevia.com.UCS.Watch
{
    public class INIProcessName
    {
        /// <summary>
        /// The setter rejects entries outside this 1 to 6 item range; the index constants below fix
        /// each item's position for both reading and writing.
        /// </summary>
        private const int c_ItemMinCount = 1;
        private const int c_ItemMaxCount = 6;

        private const int c_ProcessName_Index = 0;
        private const int c_Enable_Index = 1;
        private const int c_DisplayProcessName_Index = 2;
        private const int c_UseCommandLineRegularExpression_Index = 3;
        private const int c_CommandLineRegularExpression_Index = 4;
        private const int c_CommandLineIgnoreCase_Index = 5;

        /// <summary>
        /// プロセス名
        /// </summary>
        public string ProcessName { get; set; }

        /// <summary>
        /// 処理有効
        /// </summary>
        public bool Enable { get; set; }

        /// <summary>
        /// 表示プロセス名
        /// </summary>
        public string DisplayProcessName { get; set; }

        /// <summary>
        /// コマンドライン正規表現使用
        /// </summary>
        public bool UseCommandLineRegularExpression { get; set; }

        /// <summary>
        /// コマンドライン正規表現
        /// </summary>
        public string CommandLineRegularExpression { get; set; }

        /// <summary>
        /// コマンドライン大文字小文字無視
        /// </summary>
        public bool CommandLineIgnoreCase { get; set; }

        /// <summary>
        /// CSV文字列
        /// </summary>
        public string CSVString
        {
            get
            {
                // The getter writes every item even when it matches its default, so a one-item
                // entry that was read in comes back out in six-item form.
                BRGc.CSV csv = new BRGc.CSV(c_ItemMaxCount);
                csv[c_ProcessName_Index] = ProcessName;
                csv[c_Enable_Index] = Enable.ToString();
                // The setter decodes item 2 with the matching Base64_UTF82String method, so the
                // two must change together.
                csv[c_DisplayProcessName_Index] = BRGc.ConvertMethod.String2Base64_UTF8(DisplayProcessName);
                csv[c_UseCommandLineRegularExpression_Index] = UseCommandLineRegularExpression.ToString();
                csv[c_CommandLineRegularExpression_Index] = CommandLineRegularExpression;
                csv[c_CommandLineIgnoreCase_Index] = CommandLineIgnoreCase.ToString();
                return csv.Plain;
            }
            set
            {
                BRGc.CSV csv = new BRGc.CSV(value, BRGc.CSV.StringStyle.Empty | BRGc.CSV.StringStyle.Quotation);
                if (csv.Items.Length < c_ItemMinCount)
                {
                    // Error messages name INIProcessWatch.INIFile; that field is assigned in
                    // INIProcessWatch's static constructor before Reload builds any entry.
                    throw new BRGc.UserException(INIProcessWatch.INIFile.INIFileName + " ProcessNames Param Error : CSV Item Count");
                }
                if (csv.Items.Length > c_ItemMaxCount)
                {
                    throw new BRGc.UserException(INIProcessWatch.INIFile.INIFileName + " ProcessNames Param Error : CSV Item Count");
                }

                // プロセス名
                ProcessName = csv[c_ProcessName_Index];
                // Only ProcessName is required; an empty first item throws even if the later items
                // are valid.
                if (ProcessName.Length == 0)
                {
                    throw new BRGc.UserException(INIProcessWatch.INIFile.INIFileName + " ProcessNames Param Error : ProcessName is null");
                }

                // 処理有効
                if (csv.Items.Length > c_Enable_Index)
                {
                    // An empty Enable item counts as true, unlike the other flag items below,
                    // where an empty item fails bool.TryParse and throws.
                    if (csv[c_Enable_Index].Length == 0)
                    {
                        Enable = true;
                    }
                    else
                    {
                        bool enable;
                        // bool.TryParse ignores case, so True, true and TRUE are all accepted; any
                        // other text throws.
                        if (!bool.TryParse(csv[c_Enable_Index], out enable))
                        {
                            throw new BRGc.UserException(INIProcessWatch.INIFile.INIFileName + " ProcessNames Param Error : Enable is Invalid");
                        }
                        Enable = enable;
                    }
                }
                else
                {
                    Enable = true;
                }

                // 表示プロセス名
                if (csv.Items.Length > c_DisplayProcessName_Index)
                {
                    DisplayProcessName = BRGc.ConvertMethod.Base64_UTF82String(csv[c_DisplayProcessName_Index]);
                }
                else
                {
                    // Without a display item the display name falls back to the process name, so
                    // notepad.exe is shown as notepad.exe.
                    DisplayProcessName = ProcessName;
                }

                // コマンドライン正規表現使用
                if (csv.Items.Length > c_UseCommandLineRegularExpression_Index)
                {
                    bool useCommandLineRegularExpression;
                    if (!bool.TryParse(csv[c_UseCommandLineRegularExpression_Index], out useCommandLineRegularExpression))
                    {
                        throw new BRGc.UserException(INIProcessWatch.INIFile.INIFileName + " ProcessNames Param Error : UseCommandLineRegularExpression is Invalid");
                    }
                    UseCommandLineRegularExpression = useCommandLineRegularExpression;
                }
                else
                {
                    UseCommandLineRegularExpression = false;
                }

                // コマンドライン正規表現
                if (csv.Items.Length > c_CommandLineRegularExpression_Index)
                {
                    CommandLineRegularExpression = csv[c_CommandLineRegularExpression_Index];
                }
                else
                {
                    CommandLineRegularExpression = string.Empty;
                }

                // コマンドライン大文字小文字無視
                if (csv.Items.Length > c_CommandLineIgnoreCase_Index)
                {
                    bool commandLineIgnoreCase;
                    if (!bool.TryParse(csv[c_CommandLineIgnoreCase_Index], out commandLineIgnoreCase))
                    {
                        throw new BRGc.UserException(INIProcessWatch.INIFile.INIFileName + " ProcessNames Param Error : CommandLineIgnoreCase is Invalid");
                    }
                    CommandLineIgnoreCase = commandLineIgnoreCase;
                }
                else
                {
                    // Trace for the entry notepad.exe alone: Enable true, display notepad.exe, no
                    // regular expression, an empty pattern and IgnoreCase true.
                    CommandLineIgnoreCase = true;
                }
            }
        }


        public INIProcessName(string inCSVString)
        {
            // Parsing happens in the CSVString setter, so this constructor throws on the same
            // inputs.
            CSVString = inCSVString;
        }

        public INIProcessName()
        {
            // Same defaults the setter fills for missing items, except that ProcessName and
            // DisplayProcessName are empty rather than taken from the CSV.
            ProcessName = string.Empty;
            Enable = true;
            DisplayProcessName = string.Empty;
            UseCommandLineRegularExpression = false;
            CommandLineRegularExpression = string.Empty;
            CommandLineIgnoreCase = true;
        }
    }
}
