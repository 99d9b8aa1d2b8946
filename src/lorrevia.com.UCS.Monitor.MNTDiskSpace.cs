/*
 * Records the size and free space of one drive, read from a DriveInfo when the object is built and
 * stamped with the current time. EditDriveName trims the drive's name before it is stored.
 * GetValues returns the name, total bytes and free bytes as strings, in that order.
 */
using System.IO;
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.UCS.Monitor
{
    /// <summary>
    /// 1つのドライブの容量と空き容量の記録
    /// </summary>
    public class MNTDiskSpace : MNTBase_WithStatus
    {
        /// <summary>
        /// ドライブ名
        /// </summary>
        public string DriveName { get; private set; }

        /// <summary>
        /// 全体のバイト数
        /// </summary>
        public long TotalBytes { get; private set; }

        /// <summary>
        /// 空きのバイト数
        /// </summary>
        public long FreeBytes { get; private set; }

        /// <summary>
        /// DriveInfoから容量を読んでMNTDiskSpaceを生成します。日時は現在日時です。
        /// </summary>
        public MNTDiskSpace(WatcherTypeCode inWatcherType, DriveInfo inDriveInfo)
            : base(inWatcherType, UTCDateTime.NowDateTime)
        {
            DriveName = EditDriveName(inDriveInfo.Name);
            TotalBytes = inDriveInfo.TotalSize;
            // TotalFreeSpace counts every free byte on the volume, not the AvailableFreeSpace
            // figure that is limited by the current user's quota.
            FreeBytes = inDriveInfo.TotalFreeSpace;
        }

        /// <summary>
        /// DriveInfoの名前をインスタンス名にします（末尾の区切り文字を除く。"/"はそのまま）。
        /// </summary>
        public static string EditDriveName(string inDriveName)
        {
            // Only one trailing separator is removed, so "C:\" becomes "C:". The Length > 1 test
            // keeps a lone "/" as it is, so it never becomes an empty string.
            if (inDriveName.Length > 1 && (inDriveName.EndsWith("\\") || inDriveName.EndsWith("/")))
            {
                return inDriveName.Substring(0, inDriveName.Length - 1);
            }
            return inDriveName;
        }

        /// <summary>
        /// この読み取りの値
        /// </summary>
        protected override string[] GetValues()
        {
            return new string[] { DriveName, TotalBytes.ToString(), FreeBytes.ToString() };
        }
    }
}
