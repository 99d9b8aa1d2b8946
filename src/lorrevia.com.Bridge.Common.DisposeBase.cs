/*
 * Lets subclasses register cleanup actions with AddRelease, which Dispose then runs once, in
 * registration order; any later Dispose call returns at once.
 */
using System;
using System.Collections.Generic;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// Disposeで、登録された解放処理を登録順に一度だけ実行する基底クラス
    /// </summary>
    public abstract class DisposeBase : IDisposable
    {
        private List<Action> m_Releases = new List<Action>();
        private bool m_Disposed;

        /// <summary>
        /// 解放処理を登録します。
        /// </summary>
        protected void AddRelease(Action inRelease)
        {
            m_Releases.Add(inRelease);
        }

        /// <summary>
        /// 解放処理を実行します。
        /// </summary>
        public void Dispose()
        {
            if (m_Disposed)
            {
                return;
            }
            // The flag is set before the actions run, so if one throws, the later actions are
            // skipped and calling Dispose again will not run them.
            m_Disposed = true;
            foreach (Action release in m_Releases)
            {
                release();
            }
        }
    }
}
