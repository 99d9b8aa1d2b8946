namespace lorrevia.com.UCS.Watch
{
	/// <summary>
	/// UCSWatch.exe の UCSTCPPortWatch.ini ファイルアクセスへの対応クラス
	/// </summary>
	public class INITCPPortWatch : INIEndpointBase
	{
		public const string c_FileName = "UCSTCPPortWatch.ini";

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public INITCPPortWatch() : base(c_FileName)
		{
		}



		/// <summary>
		/// 再トライ時間（ミリ秒）のデフォルト値を取得する
		/// </summary>
		/// <returns>再トライ時間</returns>
		protected override int GetDefaultRetryIntervalMilliSeconds()
		{
			// Same defaults as HTTP: 1000 ms between retries and a 30000 ms timeout.
			return 1000;
		}



		/// <summary>
		/// 応答待機時間のデフォルト値を取得する
		/// </summary>
		/// <returns>応答待機時間</returns>
		protected override int GetDefaultTimeoutMilliSeconds()
		{
			return 30000;
		}
	}
}
