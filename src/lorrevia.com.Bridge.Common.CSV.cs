/*
 * Holds one row of CSV fields as a string array, created either as a fixed number of empty fields
 * or by parsing a line. Plain writes the fields back with every field quoted and inner quotes
 * doubled, a form the parsing constructor reads back into the same fields. Parsing throws
 * UserException on an unclosed quote, on text after a closing quote, or on an unquoted field when
 * AlwaysQuiatation is set.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// One CSV row: built by index and written with Plain, or parsed from text.
    /// </summary>
    public class CSV
    {
        /// <summary>
        /// 解析時の引用符の扱い
        /// </summary>
        [Flags]
        public enum StringStyle
        {
            /// <summary>
            /// Only AlwaysQuiatation is tested by the parser; Empty, Quotation and DoubleQuotation
            /// lead to the same parsing, and the quote character is always the double quote.
            /// </summary>
            Empty = 0,
            Quotation = 1,
            DoubleQuotation = 2,
            /// <summary>
            /// すべての項目が引用符で囲まれていること
            /// </summary>
            AlwaysQuiatation = 4,
        }

        private const char c_Quote = '"';
        private const char c_Separator = ',';

        /// <summary>
        /// The index setter stores null as empty, so Plain can call Replace on items set through
        /// it.
        /// </summary>
        private string[] m_Items;

        /// <summary>
        /// 項目
        /// </summary>
        public string[] Items
        {
            get { return m_Items; }
        }

        /// <summary>
        /// 項目を取得・設定します。
        /// </summary>
        public string this[int inIndex]
        {
            get { return m_Items[inIndex]; }
            set { m_Items[inIndex] = value ?? string.Empty; }
        }

        /// <summary>
        /// 1行のCSV文字列（すべての項目を二重引用符で囲む）
        /// </summary>
        public string Plain
        {
            get
            {
                StringBuilder text = new StringBuilder();
                for (int index = 0; index < m_Items.Length; index++)
                {
                    if (index != 0)
                    {
                        text.Append(c_Separator);
                    }
                    // Every field is quoted, even an empty one, and inner quotes are doubled: the
                    // fields a"b and an empty string become "a""b","" on output.
                    text.Append(c_Quote).Append(m_Items[index].Replace("\"", "\"\"")).Append(c_Quote);
                }
                return text.ToString();
            }
        }

        /// <summary>
        /// 空の項目を指定数持つ行を作成します。
        /// </summary>
        public CSV(int inItemCount)
        {
            // Fields start as empty strings rather than null, so Plain works on a fresh row.
            m_Items = new string[inItemCount];
            for (int index = 0; index < inItemCount; index++)
            {
                m_Items[index] = string.Empty;
            }
        }

        /// <summary>
        /// CSV文字列を解析します。
        /// </summary>
        public CSV(string inCSVString)
            : this(inCSVString, StringStyle.DoubleQuotation)
        {
        }

        /// <summary>
        /// CSV文字列を指定の形式で解析します。形式に合わなければUserExceptionを投げます。
        /// </summary>
        public CSV(string inCSVString, StringStyle inStringStyle)
        {
            List<string> items = new List<string>();
            // A null or empty input yields zero items, not one empty item, because the loop body
            // never runs.
            string text = inCSVString ?? string.Empty;
            int position = 0;
            // The text never shrinks, so this test only handles empty input; each pass reads one
            // field, and the breaks below end the loop at the end of the text.
            while (text.Length != 0)
            {
                StringBuilder item = new StringBuilder();
                if (position < text.Length && text[position] == c_Quote)
                {
                    position++;
                    while (true)
                    {
                        if (position >= text.Length)
                        {
                            throw new UserException("CSV Format Error --- Quotation is not closed : " + text);
                        }
                        if (text[position] == c_Quote)
                        {
                            // A doubled quote inside a quoted field is an escaped quote: the input
                            // "a""b" yields the field a"b.
                            if (position + 1 < text.Length && text[position + 1] == c_Quote)
                            {
                                item.Append(c_Quote);
                                position += 2;
                                continue;
                            }
                            position++;
                            break;
                        }
                        item.Append(text[position]);
                        position++;
                    }
                    // After the closing quote only a separator or the end of text may follow;
                    // "ab"x raises the separator error.
                    if (position < text.Length && text[position] != c_Separator)
                    {
                        throw new UserException("CSV Format Error --- Separator is missing : " + text);
                    }
                }
                else
                {
                    if ((inStringStyle & StringStyle.AlwaysQuiatation) != 0)
                    {
                        throw new UserException("CSV Format Error --- Item is not quoted : " + text);
                    }
                    // An unquoted field runs up to the next comma and keeps its spaces and any
                    // quote characters inside it; for example a,,b yields a, an empty field, and
                    // b.
                    while (position < text.Length && text[position] != c_Separator)
                    {
                        item.Append(text[position]);
                        position++;
                    }
                }
                items.Add(item.ToString());
                if (position >= text.Length)
                {
                    break;
                }
                // Skips the separator; a separator at the very end leaves one more empty item.
                position++;
                if (position == text.Length)
                {
                    // Under AlwaysQuiatation the implied empty last field counts as unquoted, so
                    // the input "a", raises this error.
                    if ((inStringStyle & StringStyle.AlwaysQuiatation) != 0)
                    {
                        throw new UserException("CSV Format Error --- Item is not quoted : " + text);
                    }
                    items.Add(string.Empty);
                }
            }
            m_Items = items.ToArray();
        }
    }
}
