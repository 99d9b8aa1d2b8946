/*
 * Adds buffer size, TTL and fragment settings to the endpoint watch settings kept by
 * INIEndpointBase, stored in the file named by c_FileName. Each override runs the base step first
 * and then handles these three values. Load reads them into the fields directly, with defaults of
 * 32, 255 and true, so loading marks nothing as changed. The property setters raise a per-value
 * flag only when the value really differs, and SaveData writes back just the flagged values until
 * ClearUpdate resets the flags.
 */
using BRGc = lorrevia.com.Bridge.Common;
using UCSw = lorrevia.com.UCS.Common;
using UCSm = lorrevia.com.UCS.Monitor;

namespace lorrevia.com.UCS.Watch
{
    public class INIPingWatch : INIEndpointBase
    {
        /// <summary>
        /// This value is what the constructor passes to the base class.
        /// </summary>
        public const string c_FileName = "UCSPingWatch.ini";

        private const string c_BufferSizeBytes = "BufferSizeBytes";
        private int m_BufferSizeBytes;
        public int BufferSizeBytes
        {
            get { return m_BufferSizeBytes; }
            set
            {
                // Assigning the current value leaves the flag unset, so SaveData skips it; for
                // example, setting 32 when 32 was loaded writes nothing.
                if (m_BufferSizeBytes != value)
                {
                    m_BufferSizeBytes = value;
                    m_UpdatedBufferSizeBytes = true;
                }
            }
        }
        private bool m_UpdatedBufferSizeBytes;

        private const string c_TTL = "TTL";
        private int m_TTL;
        public int TTL
        {
            get { return m_TTL; }
            set
            {
                if (m_TTL != value)
                {
                    m_TTL = value;
                    m_UpdatedTTL = true;
                }
            }
        }
        private bool m_UpdatedTTL;

        private const string c_Fragment = "Fragment";
        private bool m_Fragment;
        public bool Fragment
        {
            get { return m_Fragment; }
            set
            {
                if (m_Fragment != value)
                {
                    m_Fragment = value;
                    m_UpdatedFragment = true;
                }
            }
        }
        private bool m_UpdatedFragment;

        protected override int GetDefaultMaxInstanceCountPerThread()
        {
            // Overrides the base default with 10 for this watch.
            return 10;
        }

        public INIPingWatch() : base(c_FileName)
        {
        }

        /// <summary>
        /// 読み込み
        /// </summary>
        protected override void Load()
        {
            // 検査対象要素それぞれのiniファイルから読み込み
            base.Load();

            // iniファイルから読み込み
            m_BufferSizeBytes = INIFile[c_BufferSizeBytes].GetIntSingleValue(32);
            // Read straight into the field, not through the TTL property, so m_UpdatedTTL is not
            // touched by loading.
            m_TTL = INIFile[c_TTL].GetIntSingleValue(255);
            m_Fragment = INIFile[c_Fragment].GetBoolSingleValue(true);
        }

        /// <summary>
        /// 更新確認クリア
        /// </summary>
        protected override void ClearUpdate()
        {
            // 検査対象要素それぞれのiniファイルから読み込みした設定内容の更新確認クリア
            base.ClearUpdate();

            // 更新確認クリア
            m_UpdatedBufferSizeBytes = false;
            m_UpdatedTTL = false;
            m_UpdatedFragment = false;
        }

        /// <summary>
        /// 保存
        /// </summary>
        protected override void SaveData()
        {
            // 検査対象要素それぞれのiniファイルへ保存
            base.SaveData();

            // 更新されていればiniファイルへ保存
            if (m_UpdatedBufferSizeBytes)
            {
                // Only reached when the setter changed the value since the last ClearUpdate.
                INIFile[c_BufferSizeBytes].SetIntSingleValue(m_BufferSizeBytes);
            }
            if (m_UpdatedTTL)
            {
                INIFile[c_TTL].SetIntSingleValue(m_TTL);
            }
            if (m_UpdatedFragment)
            {
                INIFile[c_Fragment].SetBoolSingleValue(m_Fragment);
            }
        }
    }
}
