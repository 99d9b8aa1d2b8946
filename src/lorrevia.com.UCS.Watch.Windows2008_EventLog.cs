/*
 * Decides whether an event log should be skipped. The three overloads accept a log name, a watch
 * setting or an open EventLog, and all end in the last one. Skip is true only when
 * EventLogData.APIType is not Windows2003 and the log has no entries.
 */
using System;
//
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.UCS.Watch
{
  /// <summary>
  /// Windows2008用関数群
  /// </summary>
  public class Windows2008_EventLog
  {
    /// <summary>
    /// EventLogオブジェクトのスキップ処理が必要か判定
    /// </summary>
    /// <param name="inLogName">ログ名</param>
    /// <returns>スキップ処理が必要な場合はTrue</returns>
    public static bool EventLogSkipCheck(String inLogName)
    {
      // The EventLog built from the name is disposed by the using block once the check returns.
      using (System.Diagnostics.EventLog vEventLog = new System.Diagnostics.EventLog(inLogName))
      {
        return EventLogSkipCheck(vEventLog);
      }
    }

    /// <summary>
    /// EventLogオブジェクトのスキップ処理が必要か判定
    /// </summary>
    /// <param name="inINIWatchEventRaising">INIWatchEventRaisingクラス</param>
    /// <returns>スキップ処理が必要な場合はTrue</returns>
    public static bool EventLogSkipCheck(INIWatchEventRaising inINIWatchEventRaising)
    {
      // Uses only the setting's LogName.
      return EventLogSkipCheck(inINIWatchEventRaising.LogName);
    }

    /// <summary>
    /// EventLogオブジェクトのスキップ処理が必要か判定
    /// </summary>
    /// <param name="inEventLog">EventLogオブジェクト</param>
    /// <returns>スキップ処理が必要な場合はTrue</returns>
    public static bool EventLogSkipCheck(System.Diagnostics.EventLog inEventLog)
    {
      // Windows2008のログエントリーが0だと存在しないログになってしまう
      // よって、Windows2008ではスキップさせる

      if (EventLogData.APIType == EventLogData.APITypeCode.Windows2003)
      {
        // 旧API(Windows2003)であればfalse
        return false;
      }
      // Reached only when the API type is not Windows2003; any entry at all means the log is not
      // skipped.
      if (inEventLog.Entries.Count != 0)
      {
        // エントリーが0でなければfalse
        return false;
      }

      // 旧API以外でエントリーが0の場合のみスキップ
      return true;
    }


  }
}
