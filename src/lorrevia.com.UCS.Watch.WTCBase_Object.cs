/*
 * Base for watch tasks whose targets are a changing set of named objects. Each Watch call first
 * refreshes the kept instance list from Object_GetInstances, then hands each instance to
 * Object_WriteInstance. It logs only changes of state: an error or an exception is logged once per
 * instance, until a success logs recovery and clears the marks. Exceptions are rethrown unless
 * INIWatchSRV.IgnoreWatchException is set. Instances are kept across calls by name, so
 * per-instance state such as the marks and a subclass's stored data survives each refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
//
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Monitor;
using lorrevia.com.UCS.Resource;

namespace lorrevia.com.UCS.Watch
{
  /// <summary>
  /// 監視オブジェクトWatchTaskクラス
  /// </summary>
  public abstract class WTCBase_Object : WTCBase
  {
    /// <summary>
    /// Resource for this class's message numbers, separate from the one held by WTCBase.
    /// </summary>
    private UCSResource m_UCSResource;
    /// <summary>
    /// True while a failure of Object_GetInstances has been logged and no success has followed. It
    /// limits message 2020 to one per outage and triggers recovery message 2021.
    /// </summary>
    private bool m_Before2020Message;
    /// <summary>
    /// Instances kept across Watch calls; only doRefreshInstanceObject adds or removes entries.
    /// </summary>
    private List<InstanceObject> m_InstanceObjectList;

    /// <summary>
    /// オブジェクト監視対象のInstanceObjectを取得
    /// </summary>
    /// <returns>InstanceObject配列</returns>
    protected abstract InstanceObject[] Object_GetInstances();
    /// <summary>
    /// 監視インスタンスを書き込み
    /// </summary>
    /// <param name="inInstanceObject">インスタンスオブジェクト</param>
    /// <param name="outErrorMessage">エラーメッセージ</param>
    /// <returns>true:正常 false:エラー</returns>
    protected abstract bool Object_WriteInstance(InstanceObject inInstanceObject, out string outErrorMessage);


    /// <summary>
    /// WTCBase_Objectクラスを生成します。
    /// </summary>
    /// <param name="inINIWatchSRV">INIWatchSRVクラス</param>
    /// <param name="inINIWatchTask">INIWatchTaskクラス</param>
    /// <param name="inNTServiceBase">実行NTServiceクラス</param>
    /// <param name="inTaskCD">タスク識別コード</param>
    /// <param name="inOwnerCD">オーナー識別コード</param>
    public WTCBase_Object(INIWatchSRV inINIWatchSRV, INIWatchTask inINIWatchTask, NTServiceBase inNTServiceBase, string inTaskCD, string inOwnerCD)
      : base(inINIWatchSRV, inINIWatchTask, inNTServiceBase, inTaskCD, inOwnerCD)
    {
      m_UCSResource = new UCSResource("WTCBase_Object");
      m_Before2020Message = false;
      m_InstanceObjectList = new List<InstanceObject>();
    }

    /// <summary>
    /// WTCのサービスとしての実態です。
    /// </summary>
    public override int Watch()
    {
      doRefreshInstanceObject();

      // インスタンスのループ
      foreach (InstanceObject instanceObj in m_InstanceObjectList)
      {
        // The stop check skips the remaining instances but still returns the normal code.
        if (StateOfStopDemand)
        {
          return INIWatchTask.ReturnCodeZero;
        }

        try
        {
          string errorMessage;
          if (Object_WriteInstance(instanceObj, out errorMessage))
          {
            // エラーがなければ復帰メッセージ出力
            if (instanceObj.BeforeExceptionMessage || instanceObj.BeforeErrorMessage)
            {
              // Recovery message 2010 is written only after a logged error or exception, so
              // routine successes log nothing.
              this.LogWriterForWTC.WriteLogWarningMessage(m_UCSResource, 2010, instanceObj.InstanceName);
              instanceObj.ClearBeforeMessage();
            }
          }
          else
          {
            // エラーメッセージ
            if (!instanceObj.BeforeErrorMessage)
            {
              // Message 2210 carries the text from Object_WriteInstance and is logged once;
              // repeated failures stay silent until a success clears the mark.
              this.LogWriterForWTC.WriteLogWarningMessage(m_UCSResource, 2210, instanceObj.InstanceName, errorMessage);
              instanceObj.SetBeforeErrorMessage();
            }
          }

        }
        catch (Exception e)
        {
          // When exceptions are not ignored, the exception leaves Watch and the remaining
          // instances are not processed in this round.
          if (!this.INIWatchSRV.IgnoreWatchException)
          {
            throw e;
          }

          // エラーが発生した場合は、警告メッセージ出力
          if (!instanceObj.BeforeExceptionMessage)
          {
            this.LogWriterForWTC.WriteLogWarningMessage(m_UCSResource, 2200, instanceObj.InstanceName, UserException.GetExceptionMessage(e));
            instanceObj.SetBeforeExceptionMessage();
          }
        }
      }

      return INIWatchTask.ReturnCodeZero;
    }

    private void doRefreshInstanceObject()
    {
      InstanceObject[] instanceObjects;

      try
      {
        // アプリケーション監視のオブジェクトを最新化
        instanceObjects = Object_GetInstances();
        if (m_Before2020Message)
        {
          this.LogWriterForWTC.WriteLogWarningMessage(m_UCSResource, 2021);
          m_Before2020Message = false;
        }
      }
      catch (Exception e)
      {
        if (!this.INIWatchSRV.IgnoreWatchException)
        {
          throw e;
        }

        // エラーが発生した場合は、警告メッセージ出力
        if (!m_Before2020Message)
        {
          this.LogWriterForWTC.WriteLogWarningMessage(m_UCSResource, 2020, UserException.GetExceptionMessage(e));
          m_Before2020Message = true;
        }
        // On failure the previous list is kept unchanged, so Watch still processes the last known
        // instances.
        return;
      }

      // リストオブジェクトの有無確認を無印に
      foreach (InstanceObject instanceObj in m_InstanceObjectList)
      {
        // Mark and sweep: every kept instance starts unmarked, doContainsKey marks those still
        // reported, new ones are added already marked, and unmarked ones are removed below.
        instanceObj.Checked = false;
      }

      // 増加オブジェクトの追加
      foreach (InstanceObject instanceObj in instanceObjects)
      {
        if (StateOfStopDemand)
        {
          return;
        }

        // A reported object whose name is already kept is dropped and the kept one stays.
        // Duplicates within one report collapse the same way: reporting "A" twice adds the first,
        // and the second matches it.
        if (!doContainsKey(instanceObj.InstanceName))
        {
          this.LogWriterForWTC.WriteLogInformationMessage(m_UCSResource, 2000, instanceObj.InstanceName);
          instanceObj.Checked = true;
          m_InstanceObjectList.Add(instanceObj);
        }
      }

      // 存在しないオブジェクトの除外
      foreach (InstanceObject instanceObj in m_InstanceObjectList.ToArray())
      {
        // A stop in either loop returns before the sweep completes, leaving unmarked entries in
        // the list until the next refresh.
        if (StateOfStopDemand)
        {
          return;
        }

        if (!instanceObj.Checked)
        {
          this.LogWriterForWTC.WriteLogInformationMessage(m_UCSResource, 2900, instanceObj.InstanceName);
          m_InstanceObjectList.Remove(instanceObj);
        }
      }
    }

    /// <summary>
    /// Linear search by exact, case-sensitive name. As a side effect it marks the found instance
    /// Checked, which protects it from the sweep.
    /// </summary>
    private bool doContainsKey(string inInstanceName)
    {
      foreach (InstanceObject instanceObj in m_InstanceObjectList)
      {
        if (instanceObj.InstanceName == inInstanceName)
        {
          instanceObj.Checked = true;
          return true;
        }
      }
      return false;
    }
  }
}
