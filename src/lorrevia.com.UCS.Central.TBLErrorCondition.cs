/*
 * Base for one condition row: it parses the shared columns, tests whether a name and a moment fall
 * under the row, and finds the first matching row of a given subtype. Times are local times of
 * day, and the UTC moment is converted to local time before comparing.
 */
using System;
using System.Globalization;
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.UCS.Central
{
    /// <summary>
    /// 異常条件の1行：インスタンス、時間帯（ローカル時刻 HH:mm）、しきい値
    /// </summary>
    public class TBLErrorCondition
    {
        /// <summary>
        /// インスタンス名（空ならすべて）
        /// </summary>
        public string InstanceName { get; private set; }

        /// <summary>
        /// 開始時刻（nullなら0:00）
        /// </summary>
        public TimeSpan? StartTime { get; private set; }

        /// <summary>
        /// 終了時刻（nullなら24:00）。開始より前なら日をまたぎます。
        /// </summary>
        public TimeSpan? EndTime { get; private set; }

        /// <summary>
        /// しきい値
        /// </summary>
        public double Threshold { get; private set; }

        /// <summary>
        /// TBLErrorConditionを生成します。値が読めなければUserExceptionを投げます。
        /// </summary>
        protected TBLErrorCondition(string inInstanceName, string inStartTime, string inEndTime, string inThreshold)
        {
            InstanceName = inInstanceName;
            // An empty start or end column becomes null, which MatchTime reads as 0:00 and 24:00.
            StartTime = doParseTime(inStartTime);
            EndTime = doParseTime(inEndTime);
            double threshold;
            // Parsed with the invariant culture, so "85.5" is accepted and "85,5" raises a
            // UserException whatever the machine's locale.
            if (!double.TryParse(inThreshold, NumberStyles.Float, CultureInfo.InvariantCulture, out threshold))
            {
                throw new UserException("ErrorCondition Error --- Invalid Threshold : " + inThreshold);
            }
            Threshold = threshold;
        }

        /// <summary>
        /// インスタンス名が合うか（空の条件はすべてに合う、大小文字無視）
        /// </summary>
        internal static bool MatchName(string inConditionName, string inName)
        {
            // The comparison ignores case, so a row naming "c:" matches a record naming "C:".
            return inConditionName.Length == 0 || string.Compare(inConditionName, inName, true) == 0;
        }

        /// <summary>
        /// 日時のローカル時刻が時間帯に入るか
        /// </summary>
        internal bool MatchTime(UTCDateTime inTime)
        {
            TimeSpan time = DateTime.SpecifyKind(inTime.DateTime, DateTimeKind.Utc).ToLocalTime().TimeOfDay;
            TimeSpan start = StartTime ?? TimeSpan.Zero;
            TimeSpan end = EndTime ?? TimeSpan.FromDays(1);
            // With start 22:00 and end 6:00 the window wraps midnight: 23:30 and 5:59 match, 12:00
            // does not. Equal start and end give an empty window, since start <= time < end can
            // never hold.
            if (start <= end)
            {
                return start <= time && time < end;
            }
            return start <= time || time < end;
        }

        /// <summary>
        /// 条件の配列から、種類が合い、日時と記録に合う最初の行を返します。
        /// </summary>
        internal static T Find<T>(TBLErrorCondition[] inTBLErrorConditions, UTCDateTime inOccurredTime, Func<T, bool> inMatch) where T : TBLErrorCondition
        {
            // Rows are tried in array order, so an earlier matching row wins over later ones; the
            // as cast skips rows of other subtypes.
            foreach (TBLErrorCondition condition in inTBLErrorConditions)
            {
                T row = condition as T;
                if (row != null && row.MatchTime(inOccurredTime) && inMatch(row))
                {
                    return row;
                }
            }
            return null;
        }

        private static TimeSpan? doParseTime(string inTime)
        {
            if (inTime.Length == 0)
            {
                return null;
            }
            DateTime time;
            // Only hours 0 to 23 parse, so "24:00" raises a UserException; an end at midnight is
            // expressed by leaving the column empty.
            if (!DateTime.TryParseExact(inTime, "H:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
            {
                throw new UserException("ErrorCondition Error --- Invalid Time : " + inTime);
            }
            return time.TimeOfDay;
        }
    }
}
