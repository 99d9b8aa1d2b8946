/*
 * Runs one pool thread. The constructor starts a thread on MainRoutine, which repeatedly takes an
 * object from the owning ThreadPool and passes it, with this worker, to ActionWorker. Any
 * exception goes to ExceptionWorker together with the object and the worker. The loop ends when
 * the pool's WTCBase requests a stop or Dequeue returns null, and the pool's release step calls
 * Join on each worker to wait for that.
 */
using System.Threading;
//
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.UCS.Watch
{
  /// <summary>
  /// Threadプール中のスレッドの実体
  /// </summary>
  public class ThreadWorker
	{
    private ThreadPool m_ThreadPool;

    /// <summary>
    /// そのスレッドを管理しているThreadPool
    /// </summary>
    public ThreadPool ThreadPool
    {
      get { return m_ThreadPool; }
    }

    private int m_ThreadNumber;

    /// <summary>
    /// スレッドの番号
    /// </summary>
    public int ThreadNumber
    {
      get { return m_ThreadNumber; }
    }

    private Thread m_WorkerThread;

    /// <summary>
    /// スレッドプール中のスレッドの実体を生成し、待機します。
    /// </summary>
    /// <param name="inThreadPool">スレッド管理クラス</param>
    /// <param name="inThreadNumber">スレッド番号</param>
    internal ThreadWorker(ThreadPool inThreadPool, int inThreadNumber)
		{
      m_ThreadPool = inThreadPool;
      m_ThreadNumber = inThreadNumber;
		
      // スレッドが持つ処理内容にMainRoutine()を登録							
      m_WorkerThread = new Thread(MainRoutine);
			
      // スレッドにMainRoutine()を処理させ始める
      m_WorkerThread.Start();
		}

    /// <summary>
    /// The stop flag is checked only between objects, so an object already handed to ActionWorker
    /// always runs to the end.
    /// </summary>
    private void MainRoutine()
    {
      while(true)
      {
        if (m_ThreadPool.WTCBase.StateOfStopDemand)
        {
          break;
        }

        //  投入されているWork_WorkItemの取得
        object workItem = m_ThreadPool.Dequeue();

        // Null means the queue is empty. The worker ends rather than waiting, since the pool
        // queues everything in Start before creating workers.
        if (workItem == null)
        {
          break;
        }

        try
        {
          // Worker中で停止要求がかかっても最後までやり切る
          // 処理結果はこのタスクの存在意義だし、
          // そこまで時間もかかるものではない
          // そうしないと処理結果が不正になる可能性あり
          m_ThreadPool.ActionWorker(workItem, this);
        }
        catch (System.Exception e)
        {
          // workItem, e, this(ThreadWorker本人)、
          // ExceptionWorkerで処理する
          m_ThreadPool.ExceptionWorker(e, workItem, this);
        }
      }
    }

    /// <summary>
    /// すべてのスレッドが終わるまで待機
    /// </summary>
    public void Join()
    {
      // すべてのスレッドが終わるまで待機
      m_WorkerThread.Join();
    }
  }


}
