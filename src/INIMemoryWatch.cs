/*
 * Holds the memory-watch settings from UCSMemoryWatch.ini in static fields, so every caller shares
 * one set of values: two on/off switches and four intervals or counts, each with a dirty flag. The
 * static constructor calls Reload, which builds a new INIFile and reads every value with Load.
 * Unlike the endpoint classes, this class does not create the file when it is missing. Refresh
 * re-reads the file when it has changed, and Save writes only the flagged keys, then the file,
 * then clears every flag. Reload and Refresh both overwrite values that were set but not yet
 * saved.
 */
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Common;


namespace lorrevia.com.UCS.Watch
{
	/// <summary>
	/// UCSWatch.exe の UCSMemoryWatch.ini ファイルアクセスへの対応クラス
	/// </summary>
	public class INIMemoryWatch
	{
		public const string c_FileName = "UCSMemoryWatch.ini";
		private static INIFile s_INIFile = null;					// UCSWatch.exe INI File リソース
		public static INIFile INIFile { get { return s_INIFile; } }


		#region 外部から更新可能なパラメータの宣言


		// WatchPhysical
		private const string c_WatchPhysical = "WatchPhysical";
		private static bool s_WatchPhysical;
		/// <summary>
		/// Raised by the setter only on a real change and cleared by ClearUpdate; Save writes
		/// WatchPhysical only while this is true.
		/// </summary>
		private static bool s_UpdatedWatchPhysical;								// 更新状態を記録する
		public static bool WatchPhysical
		{
			get { return s_WatchPhysical; }
			set
			{
				if (s_WatchPhysical != value)
				{
					s_WatchPhysical = value;

					// 更新情報を記録する
					s_UpdatedWatchPhysical = true;
				}
			}
		}



		// WatchVirtual
		private const string c_WatchVirtual = "WatchVirtual";
		private static bool s_WatchVirtual;
		private static bool s_UpdatedWatchVirtual;								// 更新状態を記録する
		public static bool WatchVirtual
		{
			get { return s_WatchVirtual; }
			set
			{
				if (s_WatchVirtual != value)
				{
					s_WatchVirtual = value;

					// 更新情報を記録する
					s_UpdatedWatchVirtual = true;
				}
			}
		}



		// WatchIntervalSeconds
		private const string c_WatchIntervalSeconds = "WatchIntervalSeconds";
		private static int s_WatchIntervalSeconds;
		private static bool s_UpdatedWatchIntervalSeconds;						// 更新状態を記録する
		public static int WatchIntervalSeconds
		{
			get { return s_WatchIntervalSeconds; }
			set
			{
				if (s_WatchIntervalSeconds != value)
				{
					s_WatchIntervalSeconds = value;

					// 更新情報を記録する
					s_UpdatedWatchIntervalSeconds = true;
				}
			}
		}



		// WriteMonitorIntervalSeconds
		private const string c_WriteMonitorIntervalSeconds = "WriteMonitorIntervalSeconds";
		private static int s_WriteMonitorIntervalSeconds;
		private static bool s_UpdatedWriteMonitorIntervalSeconds;						// 更新状態を記録する
		public static int WriteMonitorIntervalSeconds
		{
			get { return s_WriteMonitorIntervalSeconds; }
			set
			{
				if (s_WriteMonitorIntervalSeconds != value)
				{
					s_WriteMonitorIntervalSeconds = value;

					// 更新情報を記録する
					s_UpdatedWriteMonitorIntervalSeconds = true;
				}
			}
		}



		// WriteMonitorIntervalSeconds_Short
		private const string c_WriteMonitorIntervalSeconds_Short = "WriteMonitorIntervalSeconds_Short";
		private static int s_WriteMonitorIntervalSeconds_Short;
		private static bool s_UpdatedWriteMonitorIntervalSeconds_Short;						// 更新状態を記録する
		public static int WriteMonitorIntervalSeconds_Short
		{
			get { return s_WriteMonitorIntervalSeconds_Short; }
			set
			{
				if (s_WriteMonitorIntervalSeconds_Short != value)
				{
					s_WriteMonitorIntervalSeconds_Short = value;

					// 更新情報を記録する
					s_UpdatedWriteMonitorIntervalSeconds_Short = true;
				}
			}
		}


		// WriteMonitorShortIntervalOutputNumber
		private const string c_WriteMonitorShortIntervalOutputNumber = "WriteMonitorShortIntervalOutputNumber";
		private static int s_WriteMonitorShortIntervalOutputNumber;
		private static bool s_UpdatedWriteMonitorShortIntervalOutputNumber;						// 更新状態を記録する
		public static int WriteMonitorShortIntervalOutputNumber
		{
			get { return s_WriteMonitorShortIntervalOutputNumber; }
			set
			{
				if (s_WriteMonitorShortIntervalOutputNumber != value)
				{
					s_WriteMonitorShortIntervalOutputNumber = value;

					// 更新情報を記録する
					s_UpdatedWriteMonitorShortIntervalOutputNumber = true;
				}
			}
		}
		#endregion


		/// <summary>
		/// Runs once, on first use of any static member, so the values are loaded before any getter
		/// returns.
		/// </summary>
		static INIMemoryWatch()
		{
			// 現在の値の設定
			Reload();
		}



		/// <summary>
		/// Replaces s_INIFile with a new object rather than refreshing it. A reference obtained
		/// earlier through INIFile keeps pointing at the old object, while the fields and flags
		/// come from the new one.
		/// </summary>
		public static void Reload()
		{
			// インスタンスの作成
			s_INIFile = new INIFile(INISystem.INIFileFolderPath, c_FileName, false, false);

			// 現在の値の設定
			Load();
		}



		/// <summary>
		/// すべての状態をロードする
		/// </summary>
		private static void Load()
		{
			// Both switches fall back to true when their key is absent.
			s_WatchPhysical = s_INIFile[c_WatchPhysical].GetBoolSingleValue(true);
			s_WatchVirtual = s_INIFile[c_WatchVirtual].GetBoolSingleValue(true);

			// Fallbacks: a 60 s watch interval, a 900 s write interval, a 300 s short interval,
			// and 5 for the short-interval output number.
			s_WatchIntervalSeconds = s_INIFile[c_WatchIntervalSeconds].GetIntSingleValue(60);
			s_WriteMonitorIntervalSeconds = s_INIFile[c_WriteMonitorIntervalSeconds].GetIntSingleValue(900);
			s_WriteMonitorIntervalSeconds_Short = s_INIFile[c_WriteMonitorIntervalSeconds_Short].GetIntSingleValue(300);
			s_WriteMonitorShortIntervalOutputNumber = s_INIFile[c_WriteMonitorShortIntervalOutputNumber].GetIntSingleValue(5);

			// 暗黙的に読み込まれたので、更新状態を解除する
			ClearUpdate();
		}



		/// <summary>
		/// 読み込み終了時に、変更有無の記録を解除する
		/// </summary>
		private static void ClearUpdate()
		{
			// Every flag is cleared together, so after Load or Save no key counts as changed.
			s_UpdatedWatchPhysical = false;
			s_UpdatedWatchVirtual = false;

			s_UpdatedWatchIntervalSeconds = false;
			s_UpdatedWriteMonitorIntervalSeconds = false;
			s_UpdatedWriteMonitorIntervalSeconds_Short = false;
			s_UpdatedWriteMonitorShortIntervalOutputNumber = false;
		}



		/// <summary>
		/// INI File が更新されていたら 再読み込み
		/// </summary>
		public static void Refresh()
		{
			// Nothing is re-read unless the INIFile reports a change on disk.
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
			if (s_UpdatedWatchPhysical)
			{
				// Booleans are written as bool.ToString text, "True" or "False", straight through
				// SingleValue; the integers go through SetIntSingleValue.
				s_INIFile[c_WatchPhysical].SingleValue = s_WatchPhysical.ToString();
			}


			if (s_UpdatedWatchVirtual)
			{
				s_INIFile[c_WatchVirtual].SingleValue = s_WatchVirtual.ToString();
			}


			if (s_UpdatedWatchIntervalSeconds)
			{
				s_INIFile[c_WatchIntervalSeconds].SetIntSingleValue(s_WatchIntervalSeconds);
			}


			if (s_UpdatedWriteMonitorIntervalSeconds)
			{
				s_INIFile[c_WriteMonitorIntervalSeconds].SetIntSingleValue(s_WriteMonitorIntervalSeconds);
			}


			if (s_UpdatedWriteMonitorIntervalSeconds_Short)
			{
				s_INIFile[c_WriteMonitorIntervalSeconds_Short].SetIntSingleValue(s_WriteMonitorIntervalSeconds_Short);
			}


			if (s_UpdatedWriteMonitorShortIntervalOutputNumber)
			{
				s_INIFile[c_WriteMonitorShortIntervalOutputNumber].SetIntSingleValue(s_WriteMonitorShortIntervalOutputNumber);
			}

			// The file is written even when no flag is set.
			s_INIFile.Save(UCSEnvironments.SystemCD);

			// 更新状態を解除
			ClearUpdate();
		}

	}
}
