/*
 * Holds the common settings of one watch endpoint, read from an INI file in
 * INISystem.INIFileFolderPath, with each setting kept as a field, a dirty flag and a key-name
 * constant. The constructor opens the file and calls the virtual Load, which fills every field
 * from the file or from a fallback value. It then writes the file if it does not yet exist.
 * Setters raise a flag only when the value really changes, and Save or SaveAs copy just the
 * flagged values into the INIFile, write it and clear all flags. Derived classes change the
 * fallbacks by overriding the GetDefault methods.
 */
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Common;


namespace lorrevia.com.UCS.Watch
{
	/// <summary>
	/// UCSWatch.exe の INIファイルアクセスへの対応の基底クラス
	/// </summary>
	/// <remarks>
	/// ・継承して利用します。<br />
	/// ・基本的に情報は必要に応じて、INIから最新のデータを読み込まれます。
	/// </remarks>
	public class INIEndpointBase
	{
		/// <summary>
		/// The single INIFile this endpoint loads from and saves to; it is created in the
		/// constructor and not replaced afterwards.
		/// </summary>
		private INIFile m_INIFile = null;					// INI File リソース
		public INIFile INIFile { get { return m_INIFile; } }

		// マルチスレッドサーバによる監視の際の最大スレッド数
		private const string c_MaxNodeThreadCount = "MaxNodeThreadCount";
		private int m_MaxNodeThreadCount;
		/// <summary>
		/// Raised only by the setter and cleared by ClearUpdate; while it is false, SaveData leaves
		/// this key in the INIFile exactly as it was read.
		/// </summary>
		private bool m_UpdatedMaxNodeThreadCount;			// 更新状態を記録する
		public int MaxNodeThreadCount
		{
			get { return m_MaxNodeThreadCount; }
			set
			{
				// Comparing first means that writing the value already held, for example 5 over 5,
				// leaves the flag false, so Save does not rewrite the key.
				if (m_MaxNodeThreadCount != value)
				{
					m_MaxNodeThreadCount = value;

					// 更新情報を記録する
					m_UpdatedMaxNodeThreadCount = true;
				}
			}
		}

		// 1つのスレッドによる監視実施対象数
		private const string c_MaxInstanceCountPerThread = "MaxInstanceCountPerThread";
		private int m_MaxInstanceCountPerThread;
		private bool m_UpdatedMaxInstanceCountPerThread;		// 更新状態を記録する
		public int MaxInstanceCountPerThread
		{
			get { return m_MaxInstanceCountPerThread; }
			set
			{
				if (m_MaxInstanceCountPerThread != value)
				{
					m_MaxInstanceCountPerThread = value;

					// 更新情報を記録する
					m_UpdatedMaxInstanceCountPerThread = true;
				}
			}
		}


		// Enable
		private const string c_Enable = "Enable";
		private bool m_Enable;
		private bool m_UpdatedEnable;						// 更新状態を記録する
		public bool Enable
		{
			get
			{
				// Unlike the other getters, this one calls Refresh first, so it follows edits made
				// to the file on disk. If the file changed, Load overwrites every field and clears
				// every flag, so unsaved changes made through any setter are lost.
				Refresh();
				return m_Enable;
			}
			set
			{
				if (m_Enable != value)
				{
					m_Enable = value;

					// 更新情報を記録する
					m_UpdatedEnable = true;
				}
			}
		}


		// CheckCount
		private const string c_CheckCount = "CheckCount";
		private int m_CheckCount;
		private bool m_UpdatedCheckCount;					// 更新状態を記録する
		public int CheckCount
		{
			get { return m_CheckCount; }
			set
			{
				if (m_CheckCount != value)
				{
					m_CheckCount = value;

					// 更新情報を記録する
					m_UpdatedCheckCount = true;
				}
			}
		}


		// RetryCount
		private const string c_RetryCount = "RetryCount";
		private int m_RetryCount;
		private bool m_UpdatedRetryCount;					// 更新状態を記録する
		public int RetryCount
		{
			get { return m_RetryCount; }
			set
			{
				if (m_RetryCount != value)
				{
					m_RetryCount = value;

					// 更新情報を記録する
					m_UpdatedRetryCount = true;
				}
			}
		}


		// RetryIntervalMilliSeconds
		private const string c_RetryIntervalMilliSeconds = "RetryIntervalMilliSeconds";
		private int m_RetryIntervalMilliSeconds;
		private bool m_UpdatedRetryIntervalMilliSeconds;					// 更新状態を記録する
		public int RetryIntervalMilliSeconds
		{
			get { return m_RetryIntervalMilliSeconds; }
			set
			{
				if (m_RetryIntervalMilliSeconds != value)
				{
					m_RetryIntervalMilliSeconds = value;

					// 更新情報を記録する
					m_UpdatedRetryIntervalMilliSeconds = true;
				}
			}
		}


		// TimeoutMilliSeconds
		private const string c_TimeoutMilliSeconds = "TimeoutMilliSeconds";
		private int m_TimeoutMilliSeconds;
		private bool m_UpdatedTimeoutMilliSeconds;				// 更新状態を記録する
		public int TimeoutMilliSeconds
		{
			get { return m_TimeoutMilliSeconds; }
			set
			{
				if (m_TimeoutMilliSeconds != value)
				{
					m_TimeoutMilliSeconds = value;

					// 更新情報を記録する
					m_UpdatedTimeoutMilliSeconds = true;
				}
			}
		}


		// WebServiceRefreshIntervalMinutes
		private const string c_WebServiceRefreshIntervalMinutes = "WebServiceRefreshIntervalMinutes";
		private int m_WebServiceRefreshIntervalMinutes;
		private bool m_UpdatedWebServiceRefreshIntervalMinutes;						// 更新状態を記録する
		public int WebServiceRefreshIntervalMinutes
		{
			get { return m_WebServiceRefreshIntervalMinutes; }
			set
			{
				if (m_WebServiceRefreshIntervalMinutes != value)
				{
					m_WebServiceRefreshIntervalMinutes = value;

					// 更新情報を記録する
					m_UpdatedWebServiceRefreshIntervalMinutes = true;
				}
			}
		}



		/// <summary>
		/// 監視位置
		/// </summary>
		/// <remarks>
		/// USE_INT=true 時には、 サーバー固定値が利用される
		/// </remarks>
		private const string c_WatchLocationType = "WatchLocationType";
		/// <summary>
		/// Loaded from the file or forced by INIAgentENV.UseIntelligence (see Load); it is stored
		/// in the file as the enum's integer value.
		/// </summary>
		private WatchLocationTypeCode m_WatchLocationType;		// 監視位置
		private bool m_UpdatedWatchLocationType;							// 更新状態を記録する
		public WatchLocationTypeCode WatchLocationType
		{
			get { return m_WatchLocationType; }
			set
			{
				if (m_WatchLocationType != value)
				{
					// 更新情報を記録する
					m_UpdatedWatchLocationType = true;

					m_WatchLocationType = value;
				}
			}
		}



		/// <summary>
		/// コンストラクタ
		/// </summary>
		public INIEndpointBase( string inFileName )
		{
			// インスタンスの作成
			m_INIFile = new INIFile(INISystem.INIFileFolderPath, inFileName, false);

			// 読み込み
			Load();

			// ファイルが無ければ作成する
			if (!m_INIFile.INIAttribute.Exists)
			{
				// Save(上書）
				m_INIFile.Save(UCSEnvironments.SystemCD);
			}
		}



		/// <summary>
		/// INI File が更新されていたら 再読み込み
		/// </summary>
		/// <returns>
		/// true : 更新あり false : 更新なし
		/// </returns>
		public bool Refresh()
		{
			// INIFile.Refresh decides whether the file changed. Only then does Load run, so a true
			// result means every field was re-read and every pending flag cleared.
			if (m_INIFile.Refresh())
			{
				Load();
				return true;
			}
			else
			{
				// The file is unchanged, so the fields and any pending flags stay as they are.
				return false;
			}
		}



		/// <summary>
		/// 初期化
		/// </summary>
		protected virtual void Load()
		{
			// Each key falls back to the argument passed here. The virtual getters let subclasses
			// change those fallbacks: INIHttpWatch, for example, gives 1000 ms retry and 30000 ms
			// timeout where this class gives 5000 and 1000.
			m_MaxNodeThreadCount = m_INIFile[c_MaxNodeThreadCount].GetIntSingleValue(GetDefaultMaxNodeThreadCount());
			m_MaxInstanceCountPerThread = m_INIFile[c_MaxInstanceCountPerThread].GetIntSingleValue(GetDefaultMaxInstanceCountPerThread());
			// These fallbacks are fixed and cannot be overridden: Enable true, CheckCount 4,
			// RetryCount 1, and WebServiceRefreshIntervalMinutes 15.
			m_Enable = m_INIFile[c_Enable].GetBoolSingleValue(true);
			m_CheckCount = m_INIFile[c_CheckCount].GetIntSingleValue(4);
			m_RetryCount = m_INIFile[c_RetryCount].GetIntSingleValue(1);
			m_RetryIntervalMilliSeconds = m_INIFile[c_RetryIntervalMilliSeconds].GetIntSingleValue(GetDefaultRetryIntervalMilliSeconds());
			m_TimeoutMilliSeconds = m_INIFile[c_TimeoutMilliSeconds].GetIntSingleValue(GetDefaultTimeoutMilliSeconds());
			// After these reads the flags are cleared. WatchLocationType is then taken from its
			// key with Hokan as the fallback, or forced to ServerBridgeINI when
			// INIAgentENV.UseIntelligence is true, whatever the file holds. Fields are assigned
			// directly rather than through setters, so no flag is raised.
			m_WebServiceRefreshIntervalMinutes = m_INIFile[c_WebServiceRefreshIntervalMinutes].GetIntSingleValue(15);

			// 暗黙的に読み込まれたので、更新状態を解除する
			ClearUpdate();


			// 監視位置の設定
			if (INIAgentENV.UseIntelligence)
			{
				// サーバー固定値を設定する
				m_WatchLocationType = WatchLocationTypeCode.ServerBridgeINI;
			}
			else
			{
				// INIファイルの値を設定する
				m_WatchLocationType = (WatchLocationTypeCode)m_INIFile[c_WatchLocationType].GetIntSingleValue((int)WatchLocationTypeCode.Hokan);
			}
		}



		/// <summary>
		/// 最大ノードスレッド数のデフォルト値を取得する
		/// </summary>
		/// <returns>最大ノードスレッド数</returns>
		protected virtual int GetDefaultMaxNodeThreadCount()
		{
			// Fallback for MaxNodeThreadCount when the key is absent.
			return 5;
		}



		/// <summary>
		/// スレッド毎の最大監視対象数のデフォルト値を取得する
		/// </summary>
		/// <returns>スレッド毎の最大監視対象数</returns>
		protected virtual int GetDefaultMaxInstanceCountPerThread()
		{
			// Fallback for MaxInstanceCountPerThread; 1 means one watch target per thread.
			return 1;
		}



		/// <summary>
		/// リトライ時間（ミリ秒）のデフォルト値を取得する
		/// </summary>
		/// <returns>リトライ時間</returns>
		protected virtual int GetDefaultRetryIntervalMilliSeconds()
		{
			// Fallback retry interval of 5000 ms; the HTTP and TCP port subclasses lower it to
			// 1000.
			return 5000;
		}



		/// <summary>
		/// タイムアウト時間（ミリ秒）のデフォルト値を取得する
		/// </summary>
		/// <returns>タイムアウト時間</returns>
		protected virtual int GetDefaultTimeoutMilliSeconds()
		{
			// Fallback timeout of 1000 ms; the HTTP and TCP port subclasses raise it to 30000.
			return 1000;
		}



		/// <summary>
		/// 読み込み終了時に、変更有無の記録を解除する
		/// </summary>
		protected virtual void ClearUpdate()
		{
			// Called at the end of Load, Save and SaveAs. An override that adds its own flags must
			// still call this base version, or the flags below stay raised.
			m_UpdatedMaxNodeThreadCount = false;
			m_UpdatedMaxInstanceCountPerThread = false;
			m_UpdatedEnable = false;
			m_UpdatedCheckCount = false;
			m_UpdatedRetryCount = false;
			m_UpdatedRetryIntervalMilliSeconds = false;
			m_UpdatedTimeoutMilliSeconds = false;
			m_UpdatedWebServiceRefreshIntervalMinutes = false;
			m_UpdatedWatchLocationType = false;
		}



		/// <summary>
		/// 情報をINIファイル保存する
		/// </summary>
		public virtual void Save()
		{
			// SaveDataをして、親クラスの情報を反映する
			SaveData();

			// ファイルに保存
			m_INIFile.Save(UCSEnvironments.SystemCD);

			// 更新状態の取消
			ClearUpdate();
		}



		/// <summary>
		/// 別ファイル名で保存する
		/// </summary>
		/// <param name="inSaveFilePath">保存するファイルのフルパス</param>
		public void SaveAs(string inSaveFilePath)
		{
			// SaveDataをして、親クラスの情報を反映する
			SaveData();

			// ファイルに保存
			m_INIFile.SaveAs(UCSEnvironments.SystemCD, inSaveFilePath);

			// 更新状態の取消
			ClearUpdate();
		}



		/// <summary>
		/// 状態をメンバにストアする
		/// </summary>
		protected virtual void SaveData()
		{
			// Copies only the changed values into the in-memory INIFile; Save or SaveAs then
			// writes it to disk. Keys never changed through a property keep the text the file
			// already had.
			if (m_UpdatedMaxNodeThreadCount)
			{
				m_INIFile[c_MaxNodeThreadCount].SetIntSingleValue(m_MaxNodeThreadCount);
			}

			if (m_UpdatedMaxInstanceCountPerThread)
			{
				m_INIFile[c_MaxInstanceCountPerThread].SetIntSingleValue(m_MaxInstanceCountPerThread);
			}

			if (m_UpdatedEnable)
			{
				m_INIFile[c_Enable].SetBoolSingleValue(m_Enable);
			}

			if (m_UpdatedCheckCount)
			{
				m_INIFile[c_CheckCount].SetIntSingleValue(m_CheckCount);
			}

			if (m_UpdatedRetryCount)
			{
				m_INIFile[c_RetryCount].SetIntSingleValue(m_RetryCount);
			}

			if (m_UpdatedRetryIntervalMilliSeconds)
			{
				m_INIFile[c_RetryIntervalMilliSeconds].SetIntSingleValue(m_RetryIntervalMilliSeconds);
			}

			if (m_UpdatedTimeoutMilliSeconds)
			{
				m_INIFile[c_TimeoutMilliSeconds].SetIntSingleValue(m_TimeoutMilliSeconds);
			}

			if (m_UpdatedWebServiceRefreshIntervalMinutes)
			{
				m_INIFile[c_WebServiceRefreshIntervalMinutes].SetIntSingleValue(m_WebServiceRefreshIntervalMinutes);
			}

			if (m_UpdatedWatchLocationType)
			{
				// Written as an integer so that Load's cast back to WatchLocationTypeCode reads
				// the same value.
				m_INIFile[c_WatchLocationType].SetIntSingleValue((int)m_WatchLocationType);
			}
		}
	}
}
