/*
 * Defines the exception type for user and setting errors, plus a helper that flattens an exception
 * chain into one line.
 */
using System;
using System.Text;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// 利用者・設定の誤りを表す例外
    /// </summary>
    public class UserException : Exception
    {
        /// <summary>
        /// UserExceptionを生成します。
        /// </summary>
        /// <param name="inMessage">メッセージ</param>
        public UserException(string inMessage)
            : base(inMessage)
        {
        }

        /// <summary>
        /// 例外とその内部例外の型とメッセージを1つの文字列にします。
        /// </summary>
        /// <param name="inException">例外</param>
        public static string GetExceptionMessage(Exception inException)
        {
            StringBuilder text = new StringBuilder();
            // Walks the chain through InnerException, writing "Type: Message" for each and joining
            // them with " ---> ", e.g. "System.Exception: outer ---> System.IO.IOException:
            // inner". A null argument yields an empty string.
            for (Exception exception = inException; exception != null; exception = exception.InnerException)
            {
                if (text.Length != 0)
                {
                    text.Append(" ---> ");
                }
                text.Append(exception.GetType().FullName).Append(": ").Append(exception.Message);
            }
            return text.ToString();
        }
    }
}
