/*
 * Wraps one performance counter from the category held by an InstanceMonitor and samples it on
 * demand; for multi-instance categories it also uses that monitor's instance name. The constructor
 * opens the counter read-only and creates a debug source keyed on the same names. Each Monitor
 * call keeps the prior sample time, stamps a new one and stores the latest reading. When the debug
 * key is enabled, the debug source's value replaces that reading.
 */
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.UCS.Watch
{
	public class CounterMonitor
	{
		/// ***************************************************
		/// Field
		/// ***************************************************
		InstanceMonitor m_InstanceMonitor;
		string m_CounterName;          // m_CounterName = ""
		UTCDateTime m_MonitorTime;     // 最後モニタ時間 m_MonitorTime =  UTCDateTime.MinDateTime
		UTCDateTime m_LastMonitorTime; // 最後前モニタ時間 m_LastMonitorTime = UTCDateTime.MinDateTime
		System.Diagnostics.PerformanceCounter m_PerformanceCounter;
		float m_Value;  // モニタ値
		INIWatchDebug m_INIWatchDebug;

		/// ***************************************************
		/// Property
		/// ***************************************************
		// カウンタ名
		public string CounterName { get { return m_CounterName; } }
		// モニタ時間
		public UTCDateTime MonitorTime { get { return m_MonitorTime; } }
		// 最後モニタ時間
		public UTCDateTime LastMonitorTime { get { return m_LastMonitorTime; } }
		// パフォーマンスカウンタ
		public System.Diagnostics.PerformanceCounter PerformanceCounter { get { return m_PerformanceCounter; } }
		// モニタ値
		public float Value { get { return m_Value; } }

		/// ***************************************************
		/// Method
		/// ***************************************************

		// 初期化
		public CounterMonitor(InstanceMonitor inInstanceMonitor, string inCounterName)
		{
			m_InstanceMonitor = inInstanceMonitor;
			m_CounterName = inCounterName;
			m_MonitorTime = UTCDateTime.MinDateTime;
			m_LastMonitorTime = UTCDateTime.MinDateTime;

			// カテゴリがインスタンスを持たないとき
			if (m_InstanceMonitor.PerformanceCounterCategory == System.Diagnostics.PerformanceCounterCategoryType.SingleInstance)
			{
				m_PerformanceCounter = new System.Diagnostics.PerformanceCounter(m_InstanceMonitor.CategoryName, m_CounterName, true);
				m_INIWatchDebug = new INIWatchDebug("PM:" + m_InstanceMonitor.CategoryName + "/" + m_CounterName);
			}
			else
			{
				m_PerformanceCounter = new System.Diagnostics.PerformanceCounter(m_InstanceMonitor.CategoryName, m_CounterName, m_InstanceMonitor.InstanceName, true);
				m_INIWatchDebug = new INIWatchDebug("PM:" + m_InstanceMonitor.CategoryName + "/" + m_CounterName + "/" + m_InstanceMonitor.InstanceName);
			}

			m_Value = 0;
		}

		// 監視
		public void Monitor()
		{
			// The old sample time moves to LastMonitorTime before the new one is taken, so after
			// the first call LastMonitorTime is still MinDateTime.
			m_LastMonitorTime = m_MonitorTime;
			m_MonitorTime = UTCDateTime.NowDateTime;
			m_Value = m_PerformanceCounter.NextValue();

			// デバッグのとき
			if (m_INIWatchDebug.KeyEnable)
			{
				m_Value = m_INIWatchDebug.GetNextValue_Float();
			}
		}

	}
}
