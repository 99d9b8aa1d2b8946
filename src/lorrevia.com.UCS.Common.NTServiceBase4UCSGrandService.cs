/*
 * Base for UCS services that write leveled messages to the Bridge log writer. Each level method
 * looks up a numbered message in the caller's resource, fills it with the given values, and writes
 * it with the level name, submodule and owner code. The debug method writes raw text with empty
 * submodule and owner columns. The exception method formats the exception through UserException.
 */
using System;
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Resource;

namespace lorrevia.com.UCS.Common
{
    /// <summary>
    /// コード付きメッセージをログに書くUCSサービスの基底クラス
    /// </summary>
    public abstract class NTServiceBase4UCSGrandService : NTServiceBase
    {
        /// <summary>
        /// NTServiceBase4UCSGrandServiceを生成します。
        /// </summary>
        /// <param name="inUCSResource">サービス自身のメッセージリソース</param>
        protected NTServiceBase4UCSGrandService(UCSResource inUCSResource)
            : base(inUCSResource)
        {
        }

        /// <summary>
        /// デバッグメッセージ出力
        /// </summary>
        public void WriteDebugMessage(string inMessage)
        {
            this.BRGLogWriter.WriteLine("Debug", string.Empty, string.Empty, inMessage);
        }

        /// <summary>
        /// 低重要度メッセージ出力
        /// </summary>
        public void WriteLowMessage(string inSubModule, string inOwnerCD, UCSResource inUCSResource, int inMessageCD, string[] inMessageValues)
        {
            // The text comes from the resource passed in, not from the service's own resource, so
            // each caller uses its own message numbers, as DNSRecovery does with 1000.
            this.BRGLogWriter.WriteLine("Low", inSubModule, inOwnerCD, inUCSResource.GetMessage(inMessageCD, inMessageValues));
        }

        /// <summary>
        /// 情報メッセージ出力
        /// </summary>
        public void WriteInformationMessage(string inSubModule, string inOwnerCD, UCSResource inUCSResource, int inMessageCD, string[] inMessageValues)
        {
            this.BRGLogWriter.WriteLine("Information", inSubModule, inOwnerCD, inUCSResource.GetMessage(inMessageCD, inMessageValues));
        }

        /// <summary>
        /// 警告メッセージ出力
        /// </summary>
        public void WriteWarningMessage(string inSubModule, string inOwnerCD, UCSResource inUCSResource, int inMessageCD, string[] inMessageValues)
        {
            this.BRGLogWriter.WriteLine("Warning", inSubModule, inOwnerCD, inUCSResource.GetMessage(inMessageCD, inMessageValues));
        }

        /// <summary>
        /// エラーメッセージ出力
        /// </summary>
        public void WriteErrorMessage(string inSubModule, string inOwnerCD, UCSResource inUCSResource, int inMessageCD, string[] inMessageValues)
        {
            this.BRGLogWriter.WriteLine("Error", inSubModule, inOwnerCD, inUCSResource.GetMessage(inMessageCD, inMessageValues));
        }

        /// <summary>
        /// 例外メッセージ出力
        /// </summary>
        public void WriteExceptionMessage(string inSubModule, string inOwnerCD, Exception inException)
        {
            // No resource lookup happens here; the text is built from the exception alone.
            this.BRGLogWriter.WriteLine("Exception", inSubModule, inOwnerCD, UserException.GetExceptionMessage(inException));
        }
    }
}
