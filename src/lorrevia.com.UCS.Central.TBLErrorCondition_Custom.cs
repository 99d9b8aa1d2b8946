/*
 * Holds one custom-record error condition. The first two items name the category and counter, and
 * the remaining four go to the base class.
 */
namespace lorrevia.com.UCS.Central
{
    /// <summary>
    /// カスタム記録の異常条件の行 "Category","Counter","Instance","StartTime","EndTime","Threshold"
    /// </summary>
    public class TBLErrorCondition_Custom : TBLErrorCondition
    {
        /// <summary>
        /// カテゴリ名（空ならすべて）
        /// </summary>
        public string CategoryName { get; private set; }

        /// <summary>
        /// カウンタ名（空ならすべて）
        /// </summary>
        public string CounterName { get; private set; }

        /// <summary>
        /// inItems needs at least six entries, and items 2 to 5 reach the base constructor in that
        /// order.
        /// </summary>
        internal TBLErrorCondition_Custom(string[] inItems)
            : base(inItems[2], inItems[3], inItems[4], inItems[5])
        {
            CategoryName = inItems[0];
            CounterName = inItems[1];
        }
    }
}
