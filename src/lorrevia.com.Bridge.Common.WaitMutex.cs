using System;
using System.Threading;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// 名前付きMutexを生成時に待って取得し、Disposeで解放します。
    /// </summary>
    public class WaitMutex : IDisposable
    {
        private Mutex m_Mutex;

        /// <summary>
        /// 名前付きMutexを取得するまで待ちます。
        /// </summary>
        /// <param name="inMutexName">Mutex名</param>
        public WaitMutex(string inMutexName)
        {
            m_Mutex = new Mutex(false, inMutexName);
            try
            {
                m_Mutex.WaitOne();
            }
            catch (AbandonedMutexException)
            {
                // The previous owner ended without releasing; the mutex now belongs to this thread.
            }
        }

        /// <summary>
        /// Mutexを解放します。
        /// </summary>
        public void Dispose()
        {
            if (m_Mutex == null)
            {
                return;
            }
            m_Mutex.ReleaseMutex();
            m_Mutex.Dispose();
            m_Mutex = null;
        }
    }
}
