namespace lorrevia.com.UCS.Common
{
    /// <summary>
    /// HTTPのリダイレクトの扱い
    /// </summary>
    public enum HttpAutoRedirectTypeCode
    {
        /// <summary>
        /// リダイレクトしない
        /// </summary>
        None = 0,
        /// <summary>
        /// 監視側がリダイレクト先を検査して辿る
        /// </summary>
        Follow = 1,
        /// <summary>
        /// HTTPの処理に自動で辿らせる
        /// </summary>
        AutoFollow = 2,
    }
}
