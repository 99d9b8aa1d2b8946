//
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Common;
using lorrevia.com.UCS.Resource;

namespace lorrevia.com.UCS.Watch
{
    /// <summary>
    /// エンドポイント監視WatchTaskCommonBaseクラス
    /// </summary>
    public abstract class WTCEndPointBase : WTCBase
    {
        /// <summary>
        /// Assigned only through the EndpointOwner setter, which takes WaitMutex first.
        /// </summary>
        private EndpointOwner m_EndpointOwner;
        private bool m_IsSlave;

        /// <summary>
        /// WTCEndPointBaseクラスを生成します。
        /// </summary>
        /// <param name="inINIWatchSRV">INIWatchSRVクラス</param>
        /// <param name="inINIWatchTask">INIWatchTaskクラス</param>
        /// <param name="inNTServiceBase">実行NTServiceクラス</param>
        /// <param name="inResourceName">リソース名</param>
        /// <param name="inOwnerCD">オーナー識別コード</param>
        public WTCEndPointBase(INIWatchSRV inINIWatchSRV, INIWatchTask inINIWatchTask, NTServiceBase inNTServiceBase, string inResourceName, string inOwnerCD)
            : base(inINIWatchSRV, inINIWatchTask, inNTServiceBase, inResourceName, inOwnerCD)
        { }

        /// <summary>
        /// タスクとオーナーごとにMutex制御する文字列キーです。
        /// </summary>
        protected string MutexString
        {
            get
            {
                // Joins the namespace prefix, the configured task's TaskCD and OwnerCD with dots,
                // so task "T" and owner "O" end in "T.O". It reads INIWatchTask.TaskCD, not the
                // overridable TaskCD property.
                return "lorrevia.com.UCS.Watch." + this.INIWatchTask.TaskCD + "." + this.OwnerCD;
            }
        }


        /// <summary>
        /// INIPort管理者
        /// </summary>
        public EndpointOwner EndpointOwner
        {
            get { return m_EndpointOwner; }
            set
            {
                // The assignment runs inside the using block, so WaitMutex is disposed right after
                // it; the getter reads the field without it.
                using (WaitMutex mutex = new WaitMutex(MutexString))
                {
                    m_EndpointOwner = value;
                }
            }
        }

        /// <summary>
        /// Slave環境はTrue
        /// </summary>
        public bool IsSlave
        {
            get { return m_IsSlave; }
            set { m_IsSlave = value; }
        }

        /// <summary>
        /// DNSRecoveryMessageInfoクラスを生成します。
        /// </summary>
        /// <param name="inRecoveryType">リカバリー方法</param>
        /// <param name="inCheckFQDNType">FQDN監視方法</param>
        public Common.DNSRecoveryMessageInfo GetDNSRecoveryMessageInfo(Common.DNSRecoveryTypeCode inRecoveryType, CheckMethod.CheckFQDNTypeCode inCheckFQDNType)
        {
            // Service, owner and submodule come from this task's LogWriterForWTC, so the message
            // info matches this task's log context.
            return new Common.DNSRecoveryMessageInfo(this.LogWriterForWTC.NTServiceBase, this.LogWriterForWTC.OwnerCD, this.LogWriterForWTC.SubModule, inRecoveryType, inCheckFQDNType);
        }

    }
}
