/*
 * Stores one INI key's values as a list and offers typed access to its first value. Setting a
 * single value replaces the whole list with one item, so any other values are discarded. The bool
 * and int getters fall back to the given default when the first value is missing or does not
 * parse.
 */
using System.Collections.Generic;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// INIファイルの1キー。値の一覧と、単一値の型付き読み書きを持ちます。
    /// </summary>
    public class INIKey
    {
        private List<string> m_ParamList = new List<string>();

        /// <summary>
        /// 値の一覧（そのまま書き換えられるリスト）
        /// </summary>
        public List<string> ParamList
        {
            // Returns the live list, so changes made through it are seen by Params, SingleValue
            // and INIFile.SaveAs; doLoad adds the file's values through it.
            get { return m_ParamList; }
            set { m_ParamList = value ?? new List<string>(); }
        }

        /// <summary>
        /// 値の一覧
        /// </summary>
        public string[] Params
        {
            // Returns a copy; editing the array does not change the key.
            get { return m_ParamList.ToArray(); }
            // Copies the given array; null clears all values.
            set { m_ParamList = new List<string>(value ?? new string[0]); }
        }

        /// <summary>
        /// 単一値（値がなければ空文字列）
        /// </summary>
        public string SingleValue
        {
            get { return m_ParamList.Count == 0 ? string.Empty : m_ParamList[0]; }
            // Replaces every value with this one; a null is stored as is, and SaveAs then skips
            // the key as having no values.
            set { m_ParamList = new List<string> { value }; }
        }

        /// <summary>
        /// 単一値をboolで取得します。True/False（大小文字無視）と1/0を読みます。
        /// </summary>
        /// <param name="inDefault">値がないときの値</param>
        public bool GetBoolSingleValue(bool inDefault)
        {
            string value = this.SingleValue.Trim();
            bool result;
            // bool.TryParse ignores case, so "true" and "FALSE" parse; "yes", "2" or an empty
            // value fall through to inDefault.
            if (bool.TryParse(value, out result))
            {
                return result;
            }
            if (value == "1")
            {
                return true;
            }
            if (value == "0")
            {
                return false;
            }
            return inDefault;
        }

        /// <summary>
        /// 単一値をintで取得します。
        /// </summary>
        /// <param name="inDefault">値がないときの値</param>
        public int GetIntSingleValue(int inDefault)
        {
            int result;
            // Accepts an optional leading sign; "12" gives 12, while "1.5", empty text or a number
            // outside the int range return inDefault.
            if (int.TryParse(this.SingleValue.Trim(), out result))
            {
                return result;
            }
            return inDefault;
        }

        /// <summary>
        /// 単一値を文字列で取得します。
        /// </summary>
        /// <param name="inDefault">値がないときの値</param>
        public string GetStringSingleValue(string inDefault)
        {
            // Unlike the typed getters, an existing empty or blank first value is returned as is
            // rather than replaced by inDefault, and a stored null comes back as null.
            if (m_ParamList.Count == 0)
            {
                return inDefault;
            }
            return m_ParamList[0];
        }

        /// <summary>
        /// 単一値をboolで設定します（True/False）。
        /// </summary>
        public void SetBoolSingleValue(bool inValue)
        {
            // bool.ToString writes "True" or "False", which GetBoolSingleValue reads back.
            this.SingleValue = inValue.ToString();
        }

        /// <summary>
        /// 単一値をintで設定します。
        /// </summary>
        public void SetIntSingleValue(int inValue)
        {
            this.SingleValue = inValue.ToString();
        }

        /// <summary>
        /// 単一値を文字列で設定します。
        /// </summary>
        public void SetStringSingleValue(string inValue)
        {
            this.SingleValue = inValue;
        }
    }
}
