/*
 * Loads condition rows for each monitored resource from an INI file and caches them per key. Every
 * property passes its key, a factory for the matching row type and the expected CSV column count
 * to one shared loader. The loader refreshes the file, empties the whole cache when the refresh
 * reports true, and otherwise returns rows parsed earlier. Custom kinds are read as six columns
 * and every other kind as four. Node and Owner properties read separate keys but build the same
 * row types.
 */
using System;
using System.Collections.Generic;
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Common;

namespace lorrevia.com.UCS.Central
{
    /// <summary>
    /// 異常条件の定義（INI/UCSDefineUp.ini、プロパティ名のキーに1行1条件）。ファイルが変われば読み直します。
    /// </summary>
    public static class INIDefineUp
    {
        /// <summary>
        /// INIファイル名
        /// </summary>
        public const string c_FileName = "UCSDefineUp.ini";

        /// <summary>
        /// Created once, when the class is first used, from INISystem.INIFileFolderPath; all
        /// properties share it, and the loader only touches it while holding the lock.
        /// </summary>
        private static INIFile s_INIFile = new INIFile(INISystem.INIFileFolderPath, c_FileName, false);
        /// <summary>
        /// Maps an INI key to its parsed rows; it also serves as the lock object guarding both
        /// itself and s_INIFile.
        /// </summary>
        private static Dictionary<string, TBLErrorCondition[]> s_TBLErrorConditions = new Dictionary<string, TBLErrorCondition[]>();

        /// <summary>
        /// このノードのCPUBusyの異常条件
        /// </summary>
        public static TBLErrorCondition[] TBLErrorConditions_Node_CPUBusy
        {
            // The key is a literal that matches the property name; it must equal the entry name in
            // the INI file for rows to be found.
            get { return doGetTBLErrorConditions("TBLErrorConditions_Node_CPUBusy", items => new TBLErrorCondition_CPUBusy(items), 4); }
        }

        /// <summary>
        /// オーナーのCPUBusyの異常条件
        /// </summary>
        public static TBLErrorCondition[] TBLErrorConditions_Owner_CPUBusy
        {
            get { return doGetTBLErrorConditions("TBLErrorConditions_Owner_CPUBusy", items => new TBLErrorCondition_CPUBusy(items), 4); }
        }

        /// <summary>
        /// このノードのDiskBusyの異常条件
        /// </summary>
        public static TBLErrorCondition[] TBLErrorConditions_Node_DiskBusy
        {
            get { return doGetTBLErrorConditions("TBLErrorConditions_Node_DiskBusy", items => new TBLErrorCondition_DiskBusy(items), 4); }
        }

        /// <summary>
        /// オーナーのDiskBusyの異常条件
        /// </summary>
        public static TBLErrorCondition[] TBLErrorConditions_Owner_DiskBusy
        {
            get { return doGetTBLErrorConditions("TBLErrorConditions_Owner_DiskBusy", items => new TBLErrorCondition_DiskBusy(items), 4); }
        }

        /// <summary>
        /// このノードのDiskSpaceの異常条件
        /// </summary>
        public static TBLErrorCondition[] TBLErrorConditions_Node_DiskSpace
        {
            get { return doGetTBLErrorConditions("TBLErrorConditions_Node_DiskSpace", items => new TBLErrorCondition_DiskSpace(items), 4); }
        }

        /// <summary>
        /// オーナーのDiskSpaceの異常条件
        /// </summary>
        public static TBLErrorCondition[] TBLErrorConditions_Owner_DiskSpace
        {
            get { return doGetTBLErrorConditions("TBLErrorConditions_Owner_DiskSpace", items => new TBLErrorCondition_DiskSpace(items), 4); }
        }

        /// <summary>
        /// このノードのPhysicalMemoryの異常条件
        /// </summary>
        public static TBLErrorCondition[] TBLErrorConditions_Node_PhysicalMemory
        {
            get { return doGetTBLErrorConditions("TBLErrorConditions_Node_PhysicalMemory", items => new TBLErrorCondition_PhysicalMemory(items), 4); }
        }

        /// <summary>
        /// オーナーのPhysicalMemoryの異常条件
        /// </summary>
        public static TBLErrorCondition[] TBLErrorConditions_Owner_PhysicalMemory
        {
            get { return doGetTBLErrorConditions("TBLErrorConditions_Owner_PhysicalMemory", items => new TBLErrorCondition_PhysicalMemory(items), 4); }
        }

        /// <summary>
        /// このノードのVirtualMemoryの異常条件
        /// </summary>
        public static TBLErrorCondition[] TBLErrorConditions_Node_VirtualMemory
        {
            get { return doGetTBLErrorConditions("TBLErrorConditions_Node_VirtualMemory", items => new TBLErrorCondition_VirtualMemory(items), 4); }
        }

        /// <summary>
        /// オーナーのVirtualMemoryの異常条件
        /// </summary>
        public static TBLErrorCondition[] TBLErrorConditions_Owner_VirtualMemory
        {
            get { return doGetTBLErrorConditions("TBLErrorConditions_Owner_VirtualMemory", items => new TBLErrorCondition_VirtualMemory(items), 4); }
        }

        /// <summary>
        /// このノードのCustomの異常条件
        /// </summary>
        public static TBLErrorCondition[] TBLErrorConditions_Node_Custom
        {
            // Custom rows carry six CSV columns, two more than the other kinds.
            get { return doGetTBLErrorConditions("TBLErrorConditions_Node_Custom", items => new TBLErrorCondition_Custom(items), 6); }
        }

        /// <summary>
        /// オーナーのCustomの異常条件
        /// </summary>
        public static TBLErrorCondition[] TBLErrorConditions_Owner_Custom
        {
            get { return doGetTBLErrorConditions("TBLErrorConditions_Owner_Custom", items => new TBLErrorCondition_Custom(items), 6); }
        }

        /// <summary>
        /// Callers receive the cached array itself, not a copy, so all callers share the same
        /// instance and row objects until the next cache clear.
        /// </summary>
        private static TBLErrorCondition[] doGetTBLErrorConditions(string inKey, Func<string[], TBLErrorCondition> inCreate, int inItemCount)
        {
            lock (s_TBLErrorConditions)
            {
                // Refresh runs on every call. When it returns true, rows for all keys are dropped,
                // not only the requested one, and each key is reparsed on its next request.
                if (s_INIFile.Refresh())
                {
                    s_TBLErrorConditions.Clear();
                }
                TBLErrorCondition[] conditions;
                if (!s_TBLErrorConditions.TryGetValue(inKey, out conditions))
                {
                    List<TBLErrorCondition> list = new List<TBLErrorCondition>();
                    // Each parameter of the key is one condition row; a key with no parameters
                    // yields an empty array, which is cached like any other.
                    foreach (string row in s_INIFile[inKey].Params)
                    {
                        CSV csv = new CSV(row);
                        // Column counts must match exactly: a four-column kind rejects a row of
                        // three or five columns.
                        if (csv.Items.Length != inItemCount)
                        {
                            // Throwing here, or from the row constructor, skips the Add below, so
                            // nothing is cached for the key and the next call parses it again.
                            throw new UserException(s_INIFile.INIFileName + " " + inKey + " Param Error : CSV Item Count");
                        }
                        list.Add(inCreate(csv.Items));
                    }
                    conditions = list.ToArray();
                    s_TBLErrorConditions.Add(inKey, conditions);
                }
                return conditions;
            }
        }
    }
}
