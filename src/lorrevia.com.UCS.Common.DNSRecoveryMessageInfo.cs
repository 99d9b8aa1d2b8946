/*
 * Carries, set once in the constructor, where a failed lookup is logged (the service, owner code
 * and submodule) together with the recovery type and the host-name check type. DNSRecovery.Resolve
 * reads the service, submodule and owner code to write its warning.
 */
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.UCS.Common
{
    /// <summary>
    /// 名前解決の情報：ログの書き先（サービス、オーナー、サブモジュール）と回復・検査の方法
    /// </summary>
    public class DNSRecoveryMessageInfo
    {
        /// <summary>
        /// サービス
        /// </summary>
        public NTServiceBase4UCSGrandService NTServiceBase { get; private set; }

        /// <summary>
        /// オーナー識別コード
        /// </summary>
        public string OwnerCD { get; private set; }

        /// <summary>
        /// サブモジュール名
        /// </summary>
        public string SubModule { get; private set; }

        /// <summary>
        /// 回復方法
        /// </summary>
        public DNSRecoveryTypeCode RecoveryType { get; private set; }

        /// <summary>
        /// FQDNの検査方法
        /// </summary>
        public CheckMethod.CheckFQDNTypeCode CheckFQDNType { get; private set; }

        /// <summary>
        /// DNSRecoveryMessageInfoを生成します。
        /// </summary>
        public DNSRecoveryMessageInfo(NTServiceBase4UCSGrandService inNTServiceBase, string inOwnerCD, string inSubModule, DNSRecoveryTypeCode inRecoveryType, CheckMethod.CheckFQDNTypeCode inCheckFQDNType)
        {
            // No argument is checked here; a null service surfaces only when Resolve tries to
            // write its warning.
            NTServiceBase = inNTServiceBase;
            OwnerCD = inOwnerCD;
            SubModule = inSubModule;
            RecoveryType = inRecoveryType;
            CheckFQDNType = inCheckFQDNType;
        }
    }
}
