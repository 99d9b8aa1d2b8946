/*
 * Identifies a released event by log name, source and event ID. EncodeString converts it to and
 * from a quoted three-field CSV line, and Compare orders two events by log name, then source, then
 * ID.
 */
namespace lorrevia.com.UCS.Watch
{
	public class INIReleasedEvent
	{
		public string LogName { get; set; }
		public string Source { get; set; }
		public int EventID { get; set; }

		public INIReleasedEvent(string inLogName, string inSource, int inEventID)
		{
			LogName = inLogName;
			Source = inSource;
			EventID = inEventID;
		}

		public INIReleasedEvent(string inEncodeString)
		{
			EncodeString = inEncodeString;
		}

		public string EncodeString
		{
			get
			{
				Bridge.Common.CSV tCSV = new Bridge.Common.CSV(3);
				tCSV[0] = LogName;
				tCSV[1] = Source;
				tCSV[2] = EventID.ToString();
				return tCSV.Plain;
			}
			private set
			{
				// Parsed with the same quoted style the getter produces; a third field that is not
				// an integer makes int.Parse throw.
				Bridge.Common.CSV tCSV = new Bridge.Common.CSV(value, Bridge.Common.CSV.StringStyle.DoubleQuotation | Bridge.Common.CSV.StringStyle.AlwaysQuiatation);
				LogName = tCSV[0];
				Source = tCSV[1];
				EventID =int.Parse(tCSV[2]);
			}
		}

		/// <summary>
		/// 比較を行う
		/// </summary>
		/// <param name="inX">比較の基準１</param>
		/// <param name="inY">比較の基準２</param>
		/// <returns>負 : X &lt; Y / 0 : X == Y / 正 : X &gt; Y</returns>
		public static int Compare(INIReleasedEvent inX, INIReleasedEvent inY)
		{
			int tResult;

			// LogName の比較
			tResult = string.Compare(inX.LogName, inY.LogName, true);
			// Names are compared ignoring case, so "Application" and "application" fall through to
			// the next field.
			if (tResult != 0)
			{
				return tResult;
			}

			// Source の比較
			tResult = string.Compare(inX.Source, inY.Source, true);
			if (tResult != 0)
			{
				return tResult;
			}

			// EventID の比較
			tResult = inX.EventID - inY.EventID;
			// The sign of the difference gives the order, for example ID 1000 against 1002 gives
			// -2.
			return tResult;
		}
	}


}
