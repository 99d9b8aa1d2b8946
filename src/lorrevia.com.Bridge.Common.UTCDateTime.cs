/*
 * Holds a date and time in UTC for storage and converts it to local time only for display.
 */
using System;
using System.Globalization;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// UTCで持つ日時
    /// </summary>
    public class UTCDateTime
    {
        private DateTime m_DateTime;

        /// <summary>
        /// 現在日時
        /// </summary>
        public static UTCDateTime NowDateTime
        {
            get { return new UTCDateTime(DateTime.UtcNow); }
        }

        /// <summary>
        /// 最小日時（まだ日時がないことを表す）
        /// </summary>
        public static UTCDateTime MinDateTime
        {
            get { return new UTCDateTime(DateTime.MinValue); }
        }

        /// <summary>
        /// 日時（UTC）
        /// </summary>
        public DateTime DateTime
        {
            get { return m_DateTime; }
        }

        /// <summary>
        /// 保存用の文字列（UTC yyyyMMddHHmmss）
        /// </summary>
        public string SaveDateTime
        {
            // Fourteen digits with no separators, formatted with the invariant culture so the text
            // does not depend on the machine's settings.
            get { return m_DateTime.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// UTCDateTimeを生成します。ローカル日時はUTCに直します。
        /// </summary>
        /// <param name="inDateTime">日時</param>
        public UTCDateTime(DateTime inDateTime)
        {
            // Only Local values are converted; Utc and Unspecified values are stored unchanged, so
            // an Unspecified value is taken to be UTC already.
            m_DateTime = inDateTime.Kind == DateTimeKind.Local ? inDateTime.ToUniversalTime() : inDateTime;
        }

        /// <summary>
        /// 表示用のローカル日時（yyyy/MM/dd HH:mm:ss）
        /// </summary>
        public string ToDisplayLocalDateTime()
        {
            // SpecifyKind marks the stored value as UTC so that ToLocalTime shifts it, including
            // values that arrived as Unspecified.
            return DateTime.SpecifyKind(m_DateTime, DateTimeKind.Utc).ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
