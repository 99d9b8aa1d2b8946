/*
 * Parses one WatchCounterInfos row into a counter description. The row must have three to nine
 * items, and missing trailing items become empty strings. IsEnable must parse as a boolean.
 * StatsType may be empty, which gives None, or a name or number that Enum.TryParse accepts. Any
 * other row throws UserException naming the file.
 */
using System;
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.UCS.Customize
{
    /// <summary>
    /// 監視する1つのパフォーマンスカウンタ。行は
    /// "IsEnable","CategoryName","CounterName","InstanceName","StatsType","CustomWatchCD","CustomOrderNamePattern","CustomKeyStringPattern","CustomValueStringPattern"
    /// （後ろの項目は省略可）
    /// </summary>
    public class WatchCounterInfo
    {
        /// <summary>
        /// 統計・グラフの種別
        /// </summary>
        public enum StatsTypeCode
        {
            /// <summary>
            /// なし（MNTCustom0）
            /// </summary>
            None = 0,
            /// <summary>
            /// 値のまま
            /// </summary>
            DirectOutput = 10,
            /// <summary>
            /// 0～100の率
            /// </summary>
            ToRate = 20,
        }

        /// <summary>
        /// IsEnable, CategoryName and CounterName must always be present.
        /// </summary>
        private const int c_ItemMinCount = 3;
        /// <summary>
        /// Matches the nine named columns of the row.
        /// </summary>
        private const int c_ItemMaxCount = 9;

        /// <summary>
        /// 監視するか
        /// </summary>
        public bool IsEnable { get; private set; }

        /// <summary>
        /// カテゴリ名
        /// </summary>
        public string CategoryName { get; private set; }

        /// <summary>
        /// カウンタ名
        /// </summary>
        public string CounterName { get; private set; }

        /// <summary>
        /// インスタンス名（単一インスタンスのカテゴリは空）
        /// </summary>
        public string InstanceName { get; private set; }

        /// <summary>
        /// 統計・グラフの種別
        /// </summary>
        public StatsTypeCode StatsType { get; set; }

        /// <summary>
        /// カスタム監視コード（空ならパフォーマンスモニター）
        /// </summary>
        public string CustomWatchCD { get; private set; }

        /// <summary>
        /// 並び名のパターン
        /// </summary>
        public string CustomOrderNamePattern { get; private set; }

        /// <summary>
        /// キー文字列のパターン
        /// </summary>
        public string CustomKeyStringPattern { get; private set; }

        /// <summary>
        /// 値文字列のパターン
        /// </summary>
        public string CustomValueStringPattern { get; private set; }

        /// <summary>
        /// 1行を読みます。読めなければUserExceptionを投げます。
        /// </summary>
        /// <param name="inCSVString">行</param>
        public WatchCounterInfo(string inCSVString)
        {
            CSV csv = new CSV(inCSVString);
            if (csv.Items.Length < c_ItemMinCount || csv.Items.Length > c_ItemMaxCount)
            {
                // Example: a row of two or ten items fails here.
                throw new UserException(INIPerformanceMonitorWatch.c_FileName + " WatchCounterInfos Param Error : CSV Item Count");
            }
            // Padding to nine lets the code below index every column without length checks.
            string[] items = new string[c_ItemMaxCount];
            for (int index = 0; index < items.Length; index++)
            {
                // Example: "true,Processor,% Processor Time" leaves items 3 to 8 as empty strings,
                // so InstanceName is empty and StatsType stays None.
                items[index] = index < csv.Items.Length ? csv[index] : string.Empty;
            }
            bool isEnable;
            // bool.TryParse ignores case, so True and true both work, while 1 or yes fail.
            if (!bool.TryParse(items[0], out isEnable))
            {
                throw new UserException(INIPerformanceMonitorWatch.c_FileName + " WatchCounterInfos Param Error : IsEnable is Invalid");
            }
            StatsTypeCode statsType = StatsTypeCode.None;
            // An empty column keeps None. Names match ignoring case, and numbers such as 20 are
            // accepted too.
            if (items[4].Length != 0 && !Enum.TryParse(items[4], true, out statsType))
            {
                throw new UserException(INIPerformanceMonitorWatch.c_FileName + " WatchCounterInfos Param Error : StatsType is Invalid");
            }
            IsEnable = isEnable;
            CategoryName = items[1];
            CounterName = items[2];
            InstanceName = items[3];
            // StatsType has a public setter, so it can still be changed after parsing.
            StatsType = statsType;
            CustomWatchCD = items[5];
            CustomOrderNamePattern = items[6];
            CustomKeyStringPattern = items[7];
            CustomValueStringPattern = items[8];
        }
    }
}
