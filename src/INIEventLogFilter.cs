/*
 * Keeps a process-wide list of event log filters, read from UCSWatchEventLogFilter.ini, where each
 * parameter of the EventLogFilters key is one quoted CSV line parsed into an instance. The static
 * constructor opens the file, builds the list with Load and writes the file if it does not exist.
 * Refresh rebuilds the list when the file has changed. Save replaces the key's parameters with the
 * CSVString of each filter in the current array. Match tests an event against one filter, where an
 * empty Source, a MessageCD of -1 or an empty expression accepts any value for that field.
 */
using System.Collections.Generic;
using System.Linq;
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Common;


namespace lorrevia.com.UCS.Watch
{
	public class INIEventLogFilter
	{
		public const string c_FileName = "UCSWatchEventLogFilter.ini";
		private static INIFile s_INIFile = null;					// UCSWatch.exe INI File リソース
		public static INIFile INIFile { get { return s_INIFile; } }


		// Load 状態

		private const string c_EventLogFilters = "EventLogFilters";
		/// <summary>
		/// Replaced as a whole by Load and by the INIEventLogFilters setter; Save writes whatever
		/// array is held here.
		/// </summary>
		private static INIEventLogFilter[] s_INIEventLogFilters;


		private string m_LogName;
		private string m_Source;
		private long m_MessageCD;
		private string m_MessageRegularExpression;
		private bool m_MessageCaseIgnore;
		private bool m_Enable;


		/// <summary>
		/// Runs once, on first use of the type. A UserException from any malformed line in Load
		/// escapes from here, and the type then stays unusable for the rest of the process, as with
		/// any failing static constructor.
		/// </summary>
		static INIEventLogFilter()
		{
			s_INIFile = new INIFile(INISystem.INIFileFolderPath, c_FileName, false);

			// 現在の値の設定
			Load();

			// ファイルが無ければ作成する
			if (!s_INIFile.INIAttribute.Exists)
			{
				// 上書き
				s_INIFile.Save(UCSEnvironments.SystemCD);
			}
		}

		/// <summary>
		/// すべての状態をロードする
		/// </summary>
		private static void Load()
		{
			// Filled into a new list and swapped in only at the end, so a line that throws part
			// way leaves the previously loaded array in place.
			List<INIEventLogFilter> tINIEventLogFilters = new List<INIEventLogFilter>();

			foreach( string tCSVString in s_INIFile[c_EventLogFilters].Params )
			{
				// Each parameter is parsed by the CSV constructor, which throws UserException on a
				// bad line.
				tINIEventLogFilters.Add(new INIEventLogFilter(tCSVString));
			}

			s_INIEventLogFilters = tINIEventLogFilters.ToArray();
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
			// Clearing first makes the array the only source: filters removed from the array also
			// disappear from the file.
			s_INIFile[c_EventLogFilters].ParamList.Clear();

			foreach( INIEventLogFilter tINIEventLogFilter in s_INIEventLogFilters )
			{
				s_INIFile[c_EventLogFilters].ParamList.Add(tINIEventLogFilter.CSVString);
			}

			// ファイルに保存
			s_INIFile.Save(UCSEnvironments.SystemCD);
		}



		public static INIEventLogFilter[] INIEventLogFilters
		{
			get { return s_INIEventLogFilters; }
			set{ s_INIEventLogFilters = value; }
		}



		public string LogName
		{
			get { return m_LogName; }
			set { m_LogName = value; }
		}



		public string Source
		{
			get { return m_Source; }
			set { m_Source = value; }
		}


		public long MessageCD
		{
			get { return m_MessageCD; }
			set { m_MessageCD = value; }
		}


		public string MessageCDString
		{
			get
			{
				// -1 is the marker for any message code. It is shown as empty text, and empty text
				// parses back to -1; any other text goes through long.Parse, which throws on
				// non-numeric input.
				if (m_MessageCD == -1)
				{
					return string.Empty;
				}

				return m_MessageCD.ToString();
			}

			set
			{
				if (value.Length == 0)
				{
					m_MessageCD = -1;
				}
				else
				{
					m_MessageCD = long.Parse(value);
				}
			}
		}



		public string MessageRegularExpression
		{
			get { return m_MessageRegularExpression; }
			set { m_MessageRegularExpression = value; }
		}



		public bool MessageCaseIgnore
		{
			get { return m_MessageCaseIgnore; }
			set { m_MessageCaseIgnore = value; }
		}



		public bool Enable
		{
			get { return m_Enable; }
			set { m_Enable = value; }
		}



		/// <summary>
		/// イベントログ情報が一致するか確認する
		/// </summary>
		/// <param name="inLogName">イベントログ名</param>
		/// <param name="inSource">イベントログのソース名</param>
		/// <param name="inMessageCD">メッセージCD</param>
		/// <param name="inMessage">メッセージ</param>
		/// <returns>true : 一致した　false : 不一致</returns>
		public bool Match(string inLogName, string inSource, long inMessageCD, string inMessage)
		{
			// 利用OFFなら、 不一致を返す
			if (!m_Enable)
			{
				return false;
			}

			// LogName must always match, compared ignoring case; the remaining checks apply only
			// when their field is set.
			if (string.Compare(m_LogName, inLogName, true) != 0)
			{
				return false;
			}

			if (m_Source.Length != 0)
			{
				if ( string.Compare(m_Source, inSource, true) != 0 )
				{
					return false;
				}
			}

			if (m_MessageCD != -1)
			{
				if (m_MessageCD != inMessageCD)
				{
					return false;
				}
			}

			if (m_MessageRegularExpression.Length != 0)
			{
				// Message text is tested against the expression with the stored case-ignore
				// setting.
				if (!CheckMethod.RegularExpression(inMessage, m_MessageRegularExpression, m_MessageCaseIgnore))
				{
					return false;
				}
			}

			// すべての条件に一致した
			return true;
		}




		/// <summary>
		/// 全データのCSVを取得／セットする
		/// </summary>
		public string CSVString
		{
			get
			{
				// "LogName","Source","MessageCD","MessageRegularExpression","MessageCaseIgnore","Enable"

				// CSVの用意
				CSV tCSV = new CSV(c_BSTRXItemMaxCount);
				tCSV[c_LogName_Index] = m_LogName;
				tCSV[c_Source_Index] = m_Source;
				// MessageCD is written as a number even when it is -1, and the booleans as "True"
				// or "False", which bool.TryParse reads back when the line is parsed again.
				tCSV[c_MessageCD_Index] = m_MessageCD.ToString();
				tCSV[c_MessageRegularExpression_Index] = m_MessageRegularExpression;
				tCSV[c_MessageCaseIgnore_Index] = m_MessageCaseIgnore.ToString();
				tCSV[c_Enable_Index] = m_Enable.ToString();

				return tCSV.Plain;
			}

			set
			{
				CSV tCSV;

				try
				{
					// The quoted style matches how the getter's output is read back.
					tCSV = new CSV(value, CSV.StringStyle.DoubleQuotation | CSV.StringStyle.AlwaysQuiatation);
				}
				catch (UserException)
				{
					// A CSV format error is replaced by a filter-specific message; any other
					// exception is rethrown unchanged.
					throw new UserException("WatchEventFilter Error --- CSV Format");
				}
				catch
				{
					throw;
				}


				// A line needs four to six items: the first four are required and the last two are
				// optional.
				if (tCSV.Items.Length < c_BSTRXItemMinCount)
				{
					throw new UserException("WatchEventFilter Error --- Invalid CSV Item Count");
				}

				if (tCSV.Items.Length > c_BSTRXItemMaxCount)
				{
					throw new UserException("WatchEventFilter Error --- Invalid CSV Item Count");
				}


				//  LogName 				---  Item [0]
				this.m_LogName = tCSV[c_LogName_Index];

				// LogName is the only field Match always compares, so it may not be empty.
				if (m_LogName.Length == 0)
				{
					throw new UserException("WatchEventFilter Error --- Invalid LogName");
				}


				//  Source 				---  Item [1]
				this.m_Source = tCSV[c_Source_Index];


				//  MessageCD 				---  Item [2]
				if (!long.TryParse(tCSV[c_MessageCD_Index], out this.m_MessageCD))
				{
					// MessageCD must be numeric. For example, "Application","","-1","" passes
					// every check, takes true for both missing flags and then matches every event
					// in the Application log.
					throw new UserException("WatchEventFilter Error --- Invalid MessageCD");
				}



				//  MessageRegularExpression 				---  Item [3]
				this.m_MessageRegularExpression = tCSV[c_MessageRegularExpression_Index];




				//  MessageCaseIgnore 				---  Item [4]
				//   ※ Item [4] を省略していた場合、規定値が true となる

				if (tCSV.Items.Length > c_MessageCaseIgnore_Index)
				{
					// An item that is present but empty falls back to true, the same as an omitted
					// item.
					if (tCSV[c_MessageCaseIgnore_Index].Length == 0)
					{
						// 未設定なら規定値を
						m_MessageCaseIgnore = true;
					}
					else if (!bool.TryParse(tCSV[c_MessageCaseIgnore_Index], out m_MessageCaseIgnore))
					{
						throw new UserException("WatchEventFilter Error --- MessageCaseIgnore");
					}
				}
				else
				{
					m_MessageCaseIgnore = true;
				}




				//  Enable 				---  Item [5]
				//   ※ Item [5] を省略していた場合、規定値が true となる

				if (tCSV.Items.Length > c_Enable_Index)
				{
					// 未設定なら規定値を
					if (tCSV[c_Enable_Index].Length == 0)
					{
						m_Enable = true;
					}
					else if (!bool.TryParse(tCSV[c_Enable_Index], out m_Enable))
					{
						throw new UserException("WatchEventFilter Error --- Enable");
					}
				}
				else
				{
					m_Enable = true;
				}
			}
		}



		/// <summary>
		/// コンストラクタ
		/// </summary>
		public INIEventLogFilter()
		{
			// Every field starts at its match-anything value except LogName, which stays empty;
			// the CSVString setter would reject an empty LogName.
			m_LogName = string.Empty;
			m_Source = string.Empty;
			m_MessageCD = -1;
			m_MessageRegularExpression = string.Empty;
			m_MessageCaseIgnore = true;
			m_Enable = true;
		}



		/// <summary>
		/// CSV形式で、情報を作成する
		/// </summary>
		/// <param name="inCSVString">作成するCSV情報</param>
		public INIEventLogFilter(string inCSVString)
		{
			// Parses through the CSVString setter, so a malformed line throws UserException from
			// this constructor.
			CSVString = inCSVString;
		}



		#region  BSTRX の CSV項目のひな形
		/* BSTRX 書式

				"LogName","Source","MessageCD","MessageRegularExpression","MessageCaseIgnore","Enable"
			*/


		//  CSV 項目 数 最小値  4
		private const int c_BSTRXItemMinCount = 4;

		//  CSV 項目 数 最大値  6
		private const int c_BSTRXItemMaxCount = 6;



		//  LogName 最小添字  0
		private const int c_LogName_Index = 0;

		//  Source 最小添字  1
		private const int c_Source_Index = 1;

		//  MessageCD 最小添字  2
		private const int c_MessageCD_Index = 2;

		//  MessageRegularExpression 最小添字  3
		private const int c_MessageRegularExpression_Index = 3;

		//  MessageCaseIgnore 最小添字  4
		private const int c_MessageCaseIgnore_Index = 4;

		//  Enable 最小添字  5
		private const int c_Enable_Index = 5;
		#endregion

	}
}
