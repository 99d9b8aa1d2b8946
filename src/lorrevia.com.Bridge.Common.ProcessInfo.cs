/*
 * Wraps every running process with a given name and reads each one's command line from /proc when
 * that file exists. Each wrapper owns its Process object and releases it in Dispose, so each
 * element of the returned array needs its own Dispose call.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// 名前で見つけた実行中のプロセスとそのコマンドライン
    /// </summary>
    public class ProcessInfo : IDisposable
    {
        private Process m_Process;

        /// <summary>
        /// コマンドライン（読めなければnull）
        /// </summary>
        public string CommandLine { get; private set; }

        private ProcessInfo(Process inProcess)
        {
            m_Process = inProcess;
            string cmdlinePath = "/proc/" + inProcess.Id + "/cmdline";
            try
            {
                // Without the file, CommandLine stays null.
                if (File.Exists(cmdlinePath))
                {
                    // Arguments are NUL-separated: the trailing NUL is trimmed and the rest become
                    // spaces, so app, NUL, -v, NUL turns into "app -v".
                    CommandLine = File.ReadAllText(cmdlinePath).TrimEnd('\0').Replace('\0', ' ');
                }
            }
            catch (IOException)
            {
                // The process ended while its command line was read.
                CommandLine = null;
            }
        }

        /// <summary>
        /// その名前の実行中のプロセスをすべて取得します。
        /// </summary>
        public static ProcessInfo[] GetProcessInfos(string inProcessName)
        {
            return Array.ConvertAll(Process.GetProcessesByName(inProcessName), process => new ProcessInfo(process));
        }

        /// <summary>
        /// プロセスを解放します。
        /// </summary>
        public void Dispose()
        {
            m_Process.Dispose();
        }
    }
}
