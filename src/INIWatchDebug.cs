/*
 * Reads a debug switch from UCSWatchDebug.ini in the BRG INI folder and, when the switch is on,
 * the list of strings under a given key. GetNextValue then hands those strings out one at a time,
 * in a loop. The file is read only once, in the constructor. When DebugEnable is false, Key and
 * ValueStrings stay null, so callers check KeyEnable before asking for values.
 */
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Common;



namespace lorrevia.com.UCS.Watch
{
	/// <summary>
	/// UCSWatch デバッグ用のクラス
	/// </summary>
	public class INIWatchDebug
	{
		/// <summary>
		/// デバッグ機能有効無効
		/// </summary>
		public bool DebugEnable { get; private set; }


		/// <summary>
		/// キーの有効
		/// </summary>
		public bool KeyEnable
		{
			get
			{
				// Checked first so that ValueStrings, still null when debugging is off, is never
				// touched.
				if (!DebugEnable)
				{
					return false;
				}

				// An empty list has no value to hand out, and GetNextValue would fail reading
				// element 0.
				if (ValueStrings.Length == 0)
				{
					return false;
				}

				return true;
			}
		}


		/// <summary>
		/// キー
		/// </summary>
		public string Key { get; private set; }


		/// <summary>
		/// 取得した文字列のインデックス
		/// </summary>
		public int ValueIndex { get; private set; }


		/// <summary>
		/// 取得した文字列
		/// </summary>
		public string[] ValueStrings{ get; private set; }


		private const string c_FileName = "UCSWatchDebug.ini";
		private const string c_DebugEnable = "DebugEnable";


		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="inKey">INIデバッグファイルから取得するキー文字列</param>
		public INIWatchDebug(string inKey)
		{
			// DebugEnable falls back to false, so a missing file or key leaves debugging off.
			INIFile tINIFile = new INIFile(UCSEnvironments.BRGEnvironments.INIFileFolderPath, c_FileName, false, false);

			DebugEnable = tINIFile[c_DebugEnable].GetBoolSingleValue(false);
			if( !DebugEnable )
			{
				return;
			}

			Key = inKey;
			ValueIndex = 0;

			ValueStrings = tINIFile[Key].Params;
		}




		/// <summary>
		/// 次の文字列を取得
		/// </summary>
		/// <returns>文字列</returns>
		public string GetNextValue()
		{
			string tValue;

			// The strings cycle: with a, b and c stored, calls return a, b, c, then a again with
			// the index reset to 1, then b.
			if (ValueStrings.Length > ValueIndex)
			{
				tValue = ValueStrings[ValueIndex];
				ValueIndex += 1;
			}
			else
			{
				// 末尾に達したら、先頭に戻る
				tValue = ValueStrings[0];
				ValueIndex = 1;
			}
			return tValue;
		}



		/// <summary>
		/// 次の文字列を取得
		/// </summary>
		/// <returns>float 値</returns>
		public float GetNextValue_Float()
		{
			string tValueString = GetNextValue();

			// float.Parse throws on text that is not a number.
			return float.Parse( tValueString );
		}
	}
}
