using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using lorrevia.com.UCS.NTService;
using lorrevia.com.UCS.Watch;

namespace UCSWatch.Tests
{
    /// <summary>
    /// The program's root is the test output folder: INI/, Log/ and Monitor/ under it.
    /// </summary>
    internal static class TestEnv
    {
        private static int s_Stamp;

        public static readonly string Root = Path.GetDirectoryName(typeof(UCSWatchSRV).Assembly.Location);

        public static readonly UCSWatchSRV Service = new UCSWatchSRV();

        public static string INIPath(string inFileName)
        {
            return Path.Combine(Root, "INI", inFileName);
        }

        /// <summary>
        /// Writes an INI file with a last write time that differs from every earlier one, so Refresh sees it.
        /// </summary>
        public static void WriteINI(string inFileName, params string[] inLines)
        {
            Directory.CreateDirectory(Path.Combine(Root, "INI"));
            File.WriteAllLines(INIPath(inFileName), inLines);
            File.SetLastWriteTimeUtc(INIPath(inFileName), DateTime.UtcNow.AddMinutes(++s_Stamp));
        }

        public static void DeleteINI(string inFileName)
        {
            File.Delete(INIPath(inFileName));
        }

        /// <summary>
        /// The service settings with exceptions of a watch logged, not thrown.
        /// </summary>
        public static INIWatchSRV SRV()
        {
            WriteINI("UCSWatchSRV.ini", "[IgnoreWatchException]", "True");
            return new INIWatchSRV();
        }

        public static INIWatchTask Task(string inTaskCD, int inDLLType, int inIntervalSeconds = 60)
        {
            return new INIWatchTask(SRV().INIWatchTasks, "\"" + inTaskCD + "\",\"" + inTaskCD + " Name\",\"20\",\"" + inDLLType + "\",\"" + inIntervalSeconds + "\",\"True\",\"\"\"0\"\"\",\"-1\"");
        }
    }

    /// <summary>
    /// Remembers the size of every log and monitor file, then reads what was appended after it.
    /// </summary>
    internal class Mark
    {
        private Dictionary<string, long> m_Lengths = new Dictionary<string, long>();

        public Mark()
        {
            foreach (string path in doFiles("Log").Concat(doFiles("Monitor")))
            {
                m_Lengths[path] = new FileInfo(path).Length;
            }
        }

        public string Log()
        {
            return string.Concat(doFiles("Log").Select(doNewText));
        }

        public string[] Rows(string inRecordClass)
        {
            return doFiles("Monitor").Where(path => Path.GetFileName(path).StartsWith(inRecordClass + "_"))
                .SelectMany(path => doNewText(path).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)).ToArray();
        }

        private static IEnumerable<string> doFiles(string inFolder)
        {
            string folder = Path.Combine(TestEnv.Root, inFolder);
            return Directory.Exists(folder) ? Directory.GetFiles(folder).OrderBy(path => path) : Enumerable.Empty<string>();
        }

        private string doNewText(string inPath)
        {
            long start;
            m_Lengths.TryGetValue(inPath, out start);
            using (FileStream stream = new FileStream(inPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Seek(start, SeekOrigin.Begin);
                return new StreamReader(stream).ReadToEnd();
            }
        }
    }
}
