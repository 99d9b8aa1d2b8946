using System;
//
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Resource;

namespace lorrevia.com.UCS.Watch
{
  /// <summary>
  /// WTCBaseクラス
  /// </summary>
  public abstract class WTCBase
  {
    private string m_SystemCD;
    private LogWriterForWTC m_LogWriterForWTC;
    private UCSResource m_UCSResource;

    private INIWatchSRV m_INIWatchSRV;
    private INIWatchTask m_INIWatchTask;

    private bool m_StateOfStopDemand;

    /// <summary>
    /// WTCのサービスとしての実態です。
    /// </summary>
    public abstract int Watch();

    /// <summary>
    /// タスクコード
    /// </summary>
    public virtual string TaskCD
    {
      // Each derived task must override this; the base getter throws on any read.
      get { throw new NotSupportedException(); }
    }

    /// <summary>
    /// タスク名称
    /// </summary>
    public virtual string TaskName
    {
      get { throw new NotSupportedException(); }
    }

    /// <summary>
    /// システム識別コード
    /// </summary>
    public string SystemCD
    {
      get { return m_SystemCD; }
    }

    /// <summary>
    /// オーナー識別コード
    /// </summary>
    public string OwnerCD
    {
      get { return m_LogWriterForWTC.OwnerCD; }
    }

    /// <summary>
    /// LogWriterForWTCクラス
    /// </summary>
    public LogWriterForWTC LogWriterForWTC
    {
      get { return m_LogWriterForWTC; }
    }

    /// <summary>
    /// INIWatchSRVクラス
    /// </summary>
    public INIWatchSRV INIWatchSRV
    {
      get { return m_INIWatchSRV; }
    }

    /// <summary>
    /// INIWatchTaskクラス
    /// </summary>
    public INIWatchTask INIWatchTask
    {
      get { return m_INIWatchTask; }
    }

    /// <summary>
    /// 停止要求
    /// </summary>
    public bool StateOfStopDemand
    {
      get { return m_StateOfStopDemand; }
    }

    /// <summary>
    /// WTCBaseクラスを生成します。
    /// </summary>
    /// <param name="inINIWatchSRV">INIWatchSRVクラス</param>
    /// <param name="inINIWatchTask">INIWatchTaskクラス</param>
    /// <param name="inNTServiceBase">実行NTServiceクラス</param>
    /// <param name="inResourceName">リソース名</param>
    /// <param name="inOwnerCD">オーナー識別コード</param>
    public WTCBase(INIWatchSRV inINIWatchSRV, INIWatchTask inINIWatchTask, NTServiceBase inNTServiceBase, string inResourceName, string inOwnerCD)
    {
      m_INIWatchSRV = inINIWatchSRV;
      m_INIWatchTask = inINIWatchTask;

      // Set only once, by StopRequest. Pools, workers and loops poll it and stop at their next
      // check.
      m_StateOfStopDemand = false;

      // SystemCD is copied from the task code once at construction, not read live.
      m_SystemCD = m_INIWatchTask.TaskCD;
      m_LogWriterForWTC = new LogWriterForWTC(inNTServiceBase, inResourceName, m_INIWatchTask.TaskName, inOwnerCD);
      m_UCSResource = new UCSResource("WTCBase");
    }

    /// <summary>
    /// WTCの初期化
    /// </summary>
    public virtual void Initialize()
    { }

    /// <summary>
    /// 停止要求
    /// </summary>
    public void StopRequest()
    {
      m_StateOfStopDemand = true;
    }

    /// <summary>
    /// WTCの終了処理
    /// </summary>
    public virtual void Finally()
    { }

    /// <summary>
    /// Watch処理のメッセージを書き込みます。
    /// </summary>
    /// <param name="inInstanceName">インスタンス名</param>
    /// <param name="inFunction">関数名</param>
    public void WriteMessage3000(string inInstanceName, string inFunction)
    {
      // Messages 3000 and 3010 take the instance name and function name in that order.
      this.LogWriterForWTC.WriteLogWarningMessage(m_UCSResource, 3000, inInstanceName, inFunction);
    }

    /// <summary>
    /// Watch処理のメッセージを書き込みます。
    /// </summary>
    /// <param name="inInstanceName">インスタンス名</param>
    /// <param name="inFunction">関数名</param>
    public void WriteMessage3010(string inInstanceName, string inFunction)
    {
      this.LogWriterForWTC.WriteLogWarningMessage(m_UCSResource, 3010, inInstanceName, inFunction);
    }
  }
}
