/*
 * Loads a list of watch tasks from an INI file, one INIWatchTask per row of the WatchTasks key.
 * When the key has no rows, it falls back to the parent INIWatchSRV's WatchTaskStrings. If the
 * file did not exist, the constructor saves at once, so those fallback tasks become the file's
 * contents. Save rewrites the whole key from the current list, in list order.
 */
using System.Collections.Generic;

using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Common;

namespace lorrevia.com.UCS.Watch
{
    #region INIWatchTasks
    public class INIWatchTasks
    {
        public const string c_FileName = "UCSWatchTasks.ini";

        #region members
        public INIWatchSRV Parent
        {
            get;
            private set;
        }
        private INIFile m_INIFile;
        public INIFile INIFile
        {
            get { return m_INIFile; }
        }
        private const string c_WatchTasks = "WatchTasks";
        private List<INIWatchTask> m_INIWatchTaskList;
        public List<INIWatchTask> INIWatchTaskList
        {
            get { return m_INIWatchTaskList; }
            set { m_INIWatchTaskList = value; }
        }
        #endregion Members

        internal INIWatchTasks(INIWatchSRV inINIWatchSRV)
        {
            Parent = inINIWatchSRV;

            m_INIFile = new INIFile(INISystem.INIFileFolderPath, c_FileName, false);
            doLoad();

            if (m_INIFile.INIAttribute.Exists == true)
                return;

            Save();
        }

        /// <summary>
        /// Clearing first makes a load replace the list instead of appending to it. Each task
        /// receives this object as its owner.
        /// </summary>
        private void doLoad()
        {
            Clear();

            string[] vWatchTasks;
            if (m_INIFile[c_WatchTasks].Params.Length == 0)
            {
                vWatchTasks = Parent.WatchTaskStrings;
            }
            else
            {
                vWatchTasks = m_INIFile[c_WatchTasks].Params;
            }

            foreach (var vTaskString in vWatchTasks)
            {
                m_INIWatchTaskList.Add(new INIWatchTask(this, vTaskString));
            }
        }

        public void Clear()
        {
            m_INIWatchTaskList = new List<INIWatchTask>();
        }
        /// <summary>
        /// Emptying ParamList before re-adding makes removed tasks disappear from the file. An
        /// empty task list leaves the key with no rows, which the next load treats as unset and
        /// fills again from the parent.
        /// </summary>
        internal void Save()
        {
            m_INIFile[c_WatchTasks].ParamList.Clear();

            foreach (var vWatchTask in m_INIWatchTaskList)
            {
                m_INIFile[c_WatchTasks].ParamList.Add(vWatchTask.CSVString);
            }

            m_INIFile.Save(UCSEnvironments.SystemCD);
        }
    }
    #endregion INIWatchTasks
}
