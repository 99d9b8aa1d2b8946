/*
 * Spreads the objects given to the constructor over worker threads, each of which calls
 * ActionWorker on one object at a time. The constructor sizes the pool and creates the shared
 * queue. Start fills the queue and then creates the ThreadWorkers. doRelease, handed to
 * AddRelease, waits until the queue is empty or a stop is requested, then joins each worker.
 * Workers take objects through Dequeue under a lock on the queue, and the loops here check
 * WTCBase.StateOfStopDemand so a stop request can cut work short.
 */
using System.Collections.Generic;
using System.Linq;
//
using lorrevia.com.Bridge.Common;
//
namespace lorrevia.com.UCS.Watch
{
  /// <summary>
  /// スレッドプールクラス
  /// </summary>
  public class ThreadPool : DisposeBase
  {
    /// <summary>
    /// Poll period for doRelease's wait loop; nothing shown changes it from 100.
    /// </summary>
    private int m_SleepIntervalMilliSeconds = 100;

    /// <summary>
    /// スリープ間隔
    /// </summary>
    public int SleepIntervalMilliSeconds
    {
      get { return m_SleepIntervalMilliSeconds; }
    }

    /// <summary>
    /// スレッドあたりの最大処理実体数
    /// </summary>
    public int MaximumInstanceCountPerThread { get; private set; }
    
    /// <summary>
    /// 最大スレッド数量
    /// </summary>
    public int MaximumThreadCount { get; private set; }

    /// <summary>
    /// スレッド数量
    /// </summary>
    public int ThreadCount { get; private set; }

    /// <summary>
    /// スレッドプール利用元のWTCBaseクラス
    /// </summary>
    public WTCBase WTCBase { get; private set; }

    /// <summary>
    /// エンキュー対象オブジェクト
    /// </summary>
    public object[] EnqueueObjects { get; private set; }
    
    /// <summary>
    /// Shared work queue. It is created only when the object array is non-empty, filled by Start
    /// and drained by every worker through Dequeue.
    /// </summary>
    private Queue<object> m_ObjectQueue;
    
    /// <summary>
    /// インスタンスに対する処理関数
    /// </summary>
    public ActionWorker ActionWorker { get; private set; }

    /// <summary>
    /// 例外時の処理関数
    /// </summary>
    public ExceptionWorker ExceptionWorker { get; private set; }

    /// <summary>
    /// ObjectQueueから対象オブジェクトを取り出すメソッド
    /// </summary>
    public object Dequeue()
    {
      // Locking the queue makes the empty check and the removal one step, so two workers cannot
      // both pass the check for a single last item.
      lock (m_ObjectQueue)
      {
        if (m_ObjectQueue.Count == 0)
        {
          // Workers treat null as the signal to end. Because null also marks an empty queue, a
          // null element in EnqueueObjects ends whichever worker takes it.
          return null;
        }
        return m_ObjectQueue.Dequeue();
      }
    }
    
    /// <summary>
    /// ObjectQueueが閉じたらTrue
    /// </summary>
    public bool QueueClose
    {
      get
      {
        // True once every object has been taken, not once processing has finished; doRelease joins
        // the workers for that.
        if (m_ObjectQueue.Count == 0)
        {
          return true;
        }
        return false;
      }
    }

    /// <summary>
    /// Workers created by Start, kept so that doRelease can join each one.
    /// </summary>
    private List<ThreadWorker> m_ThreadWorkerList;

    /// <summary>
    /// スレッドプールクラスを生成します。
    /// </summary>
    /// <param name="inWTCBase">スレッドプール利用元のWTCBaseクラス</param>
    /// <param name="inEnqueueObjects">エンキュー対象オブジェクト配列</param>
    /// <param name="inActionWorker">エンキュー対象オブジェクトに対する処理関数</param>
    /// <param name="inExceptionWorker">例外発生時の処理指示関数</param>
    /// <param name="inMaximumInstanceCountPerThread">スレッドあたり最大処理実体数</param>
    /// <param name="inMaximumThreadCount">最大スレッド数</param>
    public ThreadPool(WTCBase inWTCBase, object[] inEnqueueObjects, ActionWorker inActionWorker, ExceptionWorker inExceptionWorker, int inMaximumInstanceCountPerThread, int inMaximumThreadCount)
    {
      WTCBase = inWTCBase;
      EnqueueObjects = inEnqueueObjects;
      ActionWorker = inActionWorker;
      ExceptionWorker = inExceptionWorker;
      MaximumInstanceCountPerThread = inMaximumInstanceCountPerThread;
      MaximumThreadCount = inMaximumThreadCount;

      // Registered before the empty check below, so every pool hands doRelease to AddRelease;
      // doRelease returns at once when there were no objects.
      AddRelease(doRelease);

      // With no objects the queue and worker list are never created, and Start and doRelease
      // return at this same check before touching them.
      if (EnqueueObjects.Length == 0)
      {
        return;
      }

      // Object count divided by the per-thread maximum, rounded up and then capped. For example,
      // 25 objects at 10 per thread give 25/10 = 2, and 25 > 20 adds one for 3. With
      // MaximumThreadCount 2 only 2 threads run, each taking more than 10.
      ThreadCount = EnqueueObjects.Length / MaximumInstanceCountPerThread;
      if (EnqueueObjects.Length > ThreadCount * MaximumInstanceCountPerThread)
      {
        ThreadCount += 1;
      }
      if (ThreadCount > MaximumThreadCount)
      {
        ThreadCount = MaximumThreadCount;
      }

      m_ObjectQueue = new Queue<object>();
      m_ThreadWorkerList = new List<ThreadWorker>();
    }

    /// <summary>
    /// スレッドを開始させる
    /// </summary>
    public void Start()
    {
      // インスタンスがない場合は何もしない
      if (EnqueueObjects.Length == 0)
      {
        return;
      }

      // インスタンス要求キューの生成
      foreach (object enqueueObj in EnqueueObjects)
      {
        // キューへのインスタンス投入中も停止要求に即応
        if (WTCBase.StateOfStopDemand)
        {
          // Returning here leaves a partly filled queue and no workers; doRelease then ends its
          // wait on the stop flag and has nothing to join.
          return;
        }

        // The whole array is queued before any thread exists, so no worker can find the queue
        // empty and end while objects are still being added.
        m_ObjectQueue.Enqueue(enqueueObj);
      }

      // インスタンス処理スレッドの生成と投入
      for (int threadcount = 0; threadcount < ThreadCount; threadcount++)
      {
        if (WTCBase.StateOfStopDemand)
        {
          // 停止要求に即応
          return;
        }

        // The ThreadWorker constructor starts its thread, so it begins pulling from the queue at
        // once; threadcount becomes its ThreadNumber, from 0 to ThreadCount − 1.
        ThreadWorker thWorker = new ThreadWorker(this, threadcount);
        m_ThreadWorkerList.Add(thWorker);
      }
    }

    /// <summary>
    /// スレッドプール開放処理
    /// </summary>
    private void doRelease()
    {
      if (EnqueueObjects.Length == 0)
      {
        return;
      }

      // スレッドが終了するまで待つ
      while(true)
      {
        // Polls every m_SleepIntervalMilliSeconds until a stop is requested or every object has
        // been taken.
        if (WTCBase.StateOfStopDemand || this.QueueClose)
        {
          break;
        }
        System.Threading.Thread.Sleep(m_SleepIntervalMilliSeconds);
      }

      foreach (ThreadWorker thWorker in m_ThreadWorkerList)
      {
        // Joining waits for each worker's last ActionWorker call, which a worker finishes even
        // after a stop request.
        thWorker.Join();
      }
    }

  }
}
