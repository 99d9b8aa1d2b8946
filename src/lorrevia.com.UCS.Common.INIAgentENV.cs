/*
 * Reads agent settings from UCSAgentENV.ini in the common INI folder. Each property reads its key
 * at call time and falls back to a default; both owner values default to the machine name.
 */
using System;
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.UCS.Common
{
    /// <summary>
    /// エージェント環境の設定（INI/UCSAgentENV.ini）
    /// </summary>
    public static class INIAgentENV
    {
        /// <summary>
        /// INIファイル名
        /// </summary>
        public const string c_FileName = "UCSAgentENV.ini";

        /// <summary>
        /// Opened once when the class is first used, in the folder given by INISystem.
        /// </summary>
        private static INIFile s_INIFile = new INIFile(INISystem.INIFileFolderPath, c_FileName, false);

        /// <summary>
        /// サーバー管理の設定を使うか（既定 False）
        /// </summary>
        public static bool UseIntelligence
        {
            get { return s_INIFile["UseIntelligence"].GetBoolSingleValue(false); }
        }

        /// <summary>
        /// オーナーID（既定 マシン名）
        /// </summary>
        public static string OwnerID
        {
            get { return s_INIFile["OwnerID"].GetStringSingleValue(Environment.MachineName); }
        }

        /// <summary>
        /// オーナー識別コード（既定 マシン名）
        /// </summary>
        public static string OwnerCD
        {
            // Has the same default as OwnerID, so both stay equal until one of them is set in the
            // file.
            get { return s_INIFile["OwnerCD"].GetStringSingleValue(Environment.MachineName); }
        }
    }
}
