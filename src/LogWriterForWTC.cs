/*
 * Binds a sub-module name and an owner code to a service object, so callers can log by message
 * code without passing them each time. Every Write method forwards to the matching method on
 * NTServiceBase. The leveled methods add SubModule, OwnerCD and a UCSResource, either the one
 * chosen at construction or, in the overloads taking inUCSResource, the one given for that call.
 * The debug method passes only the text, and the exception method passes no resource.
 */
using UCSw = lorrevia.com.UCS.Common;
using BRGc = lorrevia.com.Bridge.Common;
using RSRC = lorrevia.com.UCS.Resource;

namespace lorrevia.com.UCS.Watch
{
    public class LogWriterForWTC
    {

        /// <summary>
        /// Changing SubModule or OwnerCD after construction affects every later message written
        /// through this object.
        /// </summary>
        private string m_SubModule;
        public string SubModule
        {
            get { return m_SubModule; }
            set { m_SubModule = value; }
        }

        private string m_OwnerCD;
        public string OwnerCD
        {
            get { return m_OwnerCD; }
            set { m_OwnerCD = value; }
        }

        private UCSw.NTServiceBase4UCSGrandService m_NTServiceBase;
        public UCSw.NTServiceBase4UCSGrandService NTServiceBase
        {
            get { return m_NTServiceBase; }
        }

        /// <summary>
        /// Resource used by the overloads that take none; set once in a constructor and not
        /// exposed.
        /// </summary>
        private RSRC.UCSResource m_UCSResource;

        /// <summary>
        /// LogWriter
        /// </summary>
        /// <param name="inNTServiceBase">サービス</param>
        /// <param name="inSubModule">サブモジュール名</param>
        /// <param name="inOwnerCD">OwnerCD</param>
        public LogWriterForWTC(BRGc.NTServiceBase inNTServiceBase, string inSubModule, string inOwnerCD)
        {
            m_SubModule = inSubModule;
            m_OwnerCD = inOwnerCD;
            // The cast throws InvalidCastException if the service is not a
            // NTServiceBase4UCSGrandService, so both constructors need that type.
            m_NTServiceBase = (UCSw.NTServiceBase4UCSGrandService)inNTServiceBase;
            // Reuses the resource already held by the service's BRGLogWriter; the cast fails in
            // the same way if it is not a UCSResource.
            m_UCSResource = (RSRC.UCSResource)m_NTServiceBase.BRGLogWriter.Resource;
        }

        /// <summary>
        /// LogWriter
        /// </summary>
        /// <param name="inNTServiceBase">サービス</param>
        /// <param name="inResourceName">リソース名</param>
        /// <param name="inSubModule">サブモジュール名</param>
        /// <param name="inOwnerCD">OwnerCD</param>
        public LogWriterForWTC(BRGc.NTServiceBase inNTServiceBase, string inResourceName, string inSubModule, string inOwnerCD)
        {
            m_SubModule = inSubModule;
            m_OwnerCD = inOwnerCD;
            m_NTServiceBase = (UCSw.NTServiceBase4UCSGrandService)inNTServiceBase;
            // Builds a separate resource from inResourceName instead of reusing the one held by
            // the service's BRGLogWriter.
            m_UCSResource = new RSRC.UCSResource(inResourceName);
        }

        /// <summary>
        /// デバッグメッセージ出力
        /// </summary>
        /// <param name="inMessage">メッセージ</param>
        public void WriteDebugLogMessage(string inMessage)
        {
            // Passes the text alone; no sub-module, owner code or resource reaches the service
            // here.
            m_NTServiceBase.WriteDebugMessage(inMessage);
        }

        /// <summary>
        /// 低重要度メッセージ出力
        /// </summary>
        /// <param name="inMessageCD">メッセージコード</param>
        /// <param name="inMessageValues">メッセージ変数</param>
        public void WriteLogLowMessage(int inMessageCD, params string[] inMessageValues)
        {
            // inMessageValues goes on as the array that params builds, which is empty when no
            // values are given.
            m_NTServiceBase.WriteLowMessage(m_SubModule, m_OwnerCD, m_UCSResource, inMessageCD, inMessageValues);
        }


        /// <summary>
        /// 低重要度メッセージ出力
        /// </summary>
        /// <param name="inUCSResource">リソース</param>
        /// <param name="inMessageCD">メッセージコード</param>
        /// <param name="inMessageValues">メッセージ変数</param>
        public void WriteLogLowMessage(RSRC.UCSResource inUCSResource, int inMessageCD, params string[] inMessageValues)
        {
            // Passes inUCSResource for this call only; m_UCSResource is left unchanged.
            m_NTServiceBase.WriteLowMessage(m_SubModule, m_OwnerCD, inUCSResource, inMessageCD, inMessageValues);
        }

        /// <summary>
        /// 情報メッセージ出力
        /// </summary>
        /// <param name="inMessageCD">メッセージコード</param>
        /// <param name="inMessageValues">メッセージ変数</param>
        public void WriteLogInformationMessage(int inMessageCD, params string[] inMessageValues)
        {
            // Same forwarding as WriteLogLowMessage, sent to WriteInformationMessage instead.
            m_NTServiceBase.WriteInformationMessage(m_SubModule, m_OwnerCD, m_UCSResource, inMessageCD, inMessageValues);
        }


        /// <summary>
        /// 情報メッセージ出力
        /// </summary>
        /// <param name="inUCSResource">リソース</param>
        /// <param name="inMessageCD">メッセージコード</param>
        /// <param name="inMessageValues">メッセージ変数</param>
        public void WriteLogInformationMessage(RSRC.UCSResource inUCSResource, int inMessageCD, params string[] inMessageValues)
        {
            // Resource override for this one call, as in the low-level overload.
            m_NTServiceBase.WriteInformationMessage(m_SubModule, m_OwnerCD, inUCSResource, inMessageCD, inMessageValues);
        }

        /// <summary>
        /// 警告メッセージ出力
        /// </summary>
        /// <param name="inMessageCD">メッセージコード</param>
        /// <param name="inMessageValues">メッセージ変数</param>
        public void WriteLogWarningMessage(int inMessageCD, params string[] inMessageValues)
        {
            // Warning level; the arguments reach the service in the same order as for the other
            // levels.
            m_NTServiceBase.WriteWarningMessage(m_SubModule, m_OwnerCD, m_UCSResource, inMessageCD, inMessageValues);
        }


        /// <summary>
        /// 警告メッセージ出力
        /// </summary>
        /// <param name="inUCSResource">リソース</param>
        /// <param name="inMessageCD">メッセージコード</param>
        /// <param name="inMessageValues">メッセージ変数</param>
        public void WriteLogWarningMessage(RSRC.UCSResource inUCSResource, int inMessageCD, params string[] inMessageValues)
        {
            // Uses inUCSResource only for this message.
            m_NTServiceBase.WriteWarningMessage(m_SubModule, m_OwnerCD, inUCSResource, inMessageCD, inMessageValues);
        }

        /// <summary>
        /// エラーメッセージ出力
        /// </summary>
        /// <param name="inMessageCD">メッセージコード</param>
        /// <param name="inMessageValues">メッセージ変数</param>
        public void WriteLogErrorMessage(int inMessageCD, params string[] inMessageValues)
        {
            // Error level, with the resource fixed at construction.
            m_NTServiceBase.WriteErrorMessage(m_SubModule, m_OwnerCD, m_UCSResource, inMessageCD, inMessageValues);
        }


        /// <summary>
        /// エラーメッセージ出力
        /// </summary>
        /// <param name="inUCSResource">リソース</param>
        /// <param name="inMessageCD">メッセージコード</param>
        /// <param name="inMessageValues">メッセージ変数</param>
        public void WriteLogErrorMessage(RSRC.UCSResource inUCSResource, int inMessageCD, params string[] inMessageValues)
        {
            // Error level with a per-call resource; a null here is passed on without a check.
            m_NTServiceBase.WriteErrorMessage(m_SubModule, m_OwnerCD, inUCSResource, inMessageCD, inMessageValues);
        }

        /// <summary>
        /// 例外メッセージ出力
        /// </summary>
        /// <param name="inException">例外クラス</param>
        public void WriteLogExceptionMessage(System.Exception inException)
        {
            // Sends the exception object itself, with the sub-module and owner code but no
            // resource or message code.
            m_NTServiceBase.WriteExceptionMessage(m_SubModule, m_OwnerCD, inException);
        }
    }
}
