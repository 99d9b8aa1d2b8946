/*
 * Builds one log message line from a resource name, a numeric code and optional values. The name
 * and code are joined by '#', and the values follow, each after " | ".
 */
namespace lorrevia.com.UCS.Resource
{
    /// <summary>
    /// 名前で選ぶメッセージリソース。メッセージは「リソース名#コード」と値で書かれます。
    /// </summary>
    public class UCSResource
    {
        /// <summary>
        /// リソース名
        /// </summary>
        public string ResourceName { get; private set; }

        /// <summary>
        /// UCSResourceを生成します。
        /// </summary>
        /// <param name="inResourceName">リソース名</param>
        public UCSResource(string inResourceName)
        {
            ResourceName = inResourceName;
        }

        /// <summary>
        /// コードと値をログの1メッセージにします。
        /// </summary>
        /// <param name="inMessageCD">メッセージコード</param>
        /// <param name="inMessageValues">メッセージ変数</param>
        public string GetMessage(int inMessageCD, string[] inMessageValues)
        {
            string message = ResourceName + "#" + inMessageCD;
            // Null or empty values add nothing, so code 1000 on resource DNSRecovery gives
            // "DNSRecovery#1000". Values {"a", "b"} give "DNSRecovery#1000 | a | b".
            if (inMessageValues != null && inMessageValues.Length != 0)
            {
                message += " | " + string.Join(" | ", inMessageValues);
            }
            return message;
        }
    }
}
