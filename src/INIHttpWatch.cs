namespace lorrevia.com.UCS.Watch
{
	/// <summary>
	/// UCSWatch.exe の UCSHttpWatch.ini ファイルアクセスへの対応クラス
	/// </summary>
	public class INIHttpWatch : INIEndpointBase
	{
		public const string c_FileName = "UCSHttpWatch.ini";

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public INIHttpWatch() : base(c_FileName)
		{
		}



		/// <summary>
		/// 再トライ時間（ミリ秒）のデフォルト値を取得する
		/// </summary>
		/// <returns>再トライ時間</returns>
		protected override int GetDefaultRetryIntervalMilliSeconds()
		{
			// HTTP checks use a 1-second retry interval and a 30-second timeout instead of the
			// base defaults of 5 seconds and 1 second.
			return 1000;
		}



		/// <summary>
		/// タイムアウト待機時間（ミリ秒）のデフォルト値を取得する
		/// </summary>
		/// <returns>タイムアウト待機時間</returns>
		protected override int GetDefaultTimeoutMilliSeconds()
		{
			return 30000;
		}
	}
}
