/*
 * Reads network-busy watch settings from UCSNetworkBusyWatch.ini into static state shared by all
 * callers. The Automatic flag is cached with a dirty flag and written back by Save only when it
 * has changed. NICNames is not cached: it reads and writes the parameters of its INI key directly,
 * so a new list takes effect in memory at once and reaches disk on the next Save.
 */
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Common;


namespace lorrevia.com.UCS.Watch
{
	public class ININetworkBusyWatch
	{
		public const string c_FileName = "UCSNetworkBusyWatch.ini";
		private static INIFile s_INIFile = null;					// UCSWatch.exe INI File リソース
		public static INIFile INIFile { get { return s_INIFile; } }



		// Automatic
		private const string c_Automatic = "Automatic";
		private static bool s_Automatic;
		private static bool s_UpdatedAutomatic;								// 更新状態を記録する
		public static bool Automatic
		{
			get { return s_Automatic; }
			set
			{
				if (s_Automatic != value)
				{
					s_Automatic = value;

					// 更新情報を記録する
					s_UpdatedAutomatic = true;
				}
			}
		}

		// NICNames
		private const string c_NICNames = "NICNames";
		public static string[] NICNames
		{
			// Read straight from the INIFile, so after Refresh reloads the file this returns the
			// file's current list.
			get { return s_INIFile[c_NICNames].Params; }
			set { s_INIFile[c_NICNames].Params = value; }
		}


		/// <summary>
		/// クラスのstaticコンストラクタ
		/// </summary>
		/// <remarks>
		/// 不正な値設定はエラーで停止する。
		/// </remarks>
		static ININetworkBusyWatch()
		{
			// インスタンスの作成
			s_INIFile = new INIFile(INISystem.INIFileFolderPath, c_FileName, false);

			// 現在の値の設定
			Load();
		}



		/// <summary>
		/// すべての状態をロードする
		/// </summary>
		private static void Load()
		{
			// 自動有効の設定
			if (s_INIFile[c_Automatic].SingleValue.Length == 0)
			{
				// 未設定なら、true
				s_Automatic = true;
				// An empty value means true; returning here skips the parse below.
				return;
			}

			// Text that is neither empty nor a boolean throws a UserException naming the file;
			// raised from the static constructor, this makes the type unusable.
			if (!bool.TryParse(s_INIFile[c_Automatic].SingleValue, out s_Automatic))
			{
				throw new UserException(s_INIFile.INIFileName + " Invalid --- Automatic Charactor Error");
			}
		}




		/// <summary>
		/// INI File が更新されていたら 再読み込み
		/// </summary>
		public static void Refresh()
		{
			if (s_INIFile.Refresh())
			{
				Load();
			}
		}



		/// <summary>
		/// 情報をINIファイル保存する
		/// </summary>
		public static void Save()
		{
			if (s_UpdatedAutomatic)
			{
				// Written as "True" or "False", which the parse in Load reads back.
				s_INIFile[c_Automatic].SingleValue = s_Automatic.ToString();
			}

			// ファイルに保存
			s_INIFile.Save(UCSEnvironments.SystemCD);
		}

	}
}
