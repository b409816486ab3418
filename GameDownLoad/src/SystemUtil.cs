using System;
using System.Management;
namespace GameDownLoad
{
	/// <summary>
	/// Sizes in bytes, read through WMI.
	/// </summary>
	internal static class SystemUtil
	{
		public static long GetPhysicalMemory()
		{
			long size = 0;
			foreach (ManagementObject managementObject in new ManagementClass("Win32_ComputerSystem").GetInstances())
			{
				size += Convert.ToInt64(managementObject["TotalPhysicalMemory"]);
			}
			return size;
		}
		/// <summary>
		/// The total size of the fixed disks (DriveType 3).
		/// </summary>
		public static long GetDiskSize()
		{
			long size = 0;
			foreach (ManagementObject managementObject in new ManagementClass("Win32_LogicalDisk").GetInstances())
			{
				if (Convert.ToInt32(managementObject["DriveType"]) == 3)
				{
					size += Convert.ToInt64(managementObject["Size"]);
				}
			}
			return size;
		}
	}
}
