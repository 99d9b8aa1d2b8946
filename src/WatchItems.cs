/*
 * Per-instance state objects for the disks, processes and services being watched. The abstract
 * base keeps the instance name, a Checked flag, and two flags recording whether the last message
 * raised for the instance was an error or an exception. Setting either flag clears the other.
 * Subclasses add the related object: drive information for a disk, or the last sample for a
 * process or service. The service variant also drops its last sample whenever either message flag
 * is set.
 */
using System.IO;
using System.ServiceProcess;
using Microsoft.VisualBasic;

using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Common;
using lorrevia.com.UCS.Monitor;

namespace lorrevia.com.UCS.Watch
{
    #region Class  InstanceObject_DiskSpace
    public class InstanceObject_DiskSpace : InstanceObject
    {
        #region Members
        private DriveInfo m_DriveInfo;
        /// <summary>
        /// Built from InstanceName on first read when the constructor was given null. After that,
        /// the same DriveInfo is returned every time.
        /// </summary>
        public DriveInfo DriveInfo
        {
            get
            {
                if (m_DriveInfo == null)
                {
                    m_DriveInfo = new DriveInfo(this.InstanceName);
                }
                return m_DriveInfo;
            }
        }
        /// <summary>
        /// Starts as null from the constructor and stays null until a caller assigns a monitor.
        /// </summary>
        private StockMonitorBase m_StockMonitor;
        public StockMonitorBase StockMonitor
        {
            get { return m_StockMonitor; }
            set { m_StockMonitor = value; }
        }
        #endregion Members

        public InstanceObject_DiskSpace(string inDriveName, DriveInfo inDriveInfo)
            : base(inDriveName)
        {
            m_DriveInfo = inDriveInfo;
            m_StockMonitor = null;
        }
    }
    #endregion Class  InstanceObject_DiskSpace

    #region InstanceObject
    public abstract class InstanceObject
    {
        #region Members
        private string m_InstanceName;
        public string InstanceName
        {
            get { return m_InstanceName; }
        }
        private bool m_Checked;
        public bool Checked
        {
            get { return m_Checked; }
            set { m_Checked = value; }
        }
        private bool m_BeforeErrorMessage;
        /// <summary>
        /// Resets both message flags, leaving the instance as if nothing had been reported.
        /// </summary>
        public void ClearBeforeMessage()
        {
            m_BeforeErrorMessage = false;
            m_BeforeExceptionMessage = false;
        }
        public bool BeforeErrorMessage
        {
            get { return m_BeforeErrorMessage; }
        }
        private bool m_BeforeExceptionMessage;
        public bool BeforeExceptionMessage
        {
            get { return m_BeforeExceptionMessage; }
        }
        /// <summary>
        /// Clearing first keeps at most one of the two flags set. Calling this after
        /// SetBeforeExceptionMessage leaves only the error flag on.
        /// </summary>
        public virtual void SetBeforeErrorMessage()
        {
            this.ClearBeforeMessage();
            m_BeforeErrorMessage = true;
        }
        public virtual void SetBeforeExceptionMessage()
        {
            this.ClearBeforeMessage();
            m_BeforeExceptionMessage = true;
        }
        #endregion Members

        /// <summary>
        /// Checked starts as false, and the two message flags start as false because those are the
        /// default field values.
        /// </summary>
        public InstanceObject(string inInstanceName)
        {
            m_InstanceName = inInstanceName;
            m_Checked = false;
        }
    }
    #endregion InstanceObject

    #region class InstanceObject_Process

    public class InstanceObject_Process : InstanceObject
    {
        #region Members
        public INIProcessName INIProcessName
        {
            get;
            private set;
        }

        private MNTProcess m_LastMNTProcess;
        public MNTProcess LastMNTProcess
        {
            get { return m_LastMNTProcess; }
            set { m_LastMNTProcess = value; }
        }
        #endregion Members

        /// <summary>
        /// The instance name is the process name's CSVString, so two INIProcessName values with
        /// equal CSV text produce the same InstanceName.
        /// </summary>
        public InstanceObject_Process(INIProcessName inINIProcessName)
            : base(inINIProcessName.CSVString)
        {
            this.INIProcessName = inINIProcessName;
            m_LastMNTProcess = null;
        }
    }
    #endregion class InstanceObject_Process

    #region InstanceObject_Service
    public class InstanceObject_Service : InstanceObject
    {
        #region Members
        private MNTService m_LastMNTService;
        public MNTService LastMNTService
        {
            get { return m_LastMNTService; }
            set { m_LastMNTService = value; }
        }
        #endregion Members

        public InstanceObject_Service(string inServiceName)
            : base(inServiceName)
        {
            m_LastMNTService = null;
        }

        /// <summary>
        /// The last sample is dropped before the flag is set. The next sample after an error or an
        /// exception therefore starts with no previous MNTService.
        /// </summary>
        public override void SetBeforeErrorMessage()
        {
            m_LastMNTService = null;
            base.SetBeforeErrorMessage();
        }
        public override void SetBeforeExceptionMessage()
        {
            m_LastMNTService = null;
            base.SetBeforeExceptionMessage();
        }
    }
    #endregion InstanceObject_Service
}
