/*
 * Enumerates WMI disk drives and builds a three-level tree. Each PhysicalDrive receives its
 * Win32_DiskPartition objects through GetRelated, and each partition receives its
 * Win32_LogicalDisk objects the same way. The constructor runs Init. Calling Init again replaces
 * PhisicalDrives with a freshly built list.
 */
using System.Collections.Generic;
using System.Management;

namespace FileRecovery.Classes
{
    public class PhysicalDriveSearcher
    {
        public List<PhysicalDrive> PhisicalDrives { get; set; }
        
        public PhysicalDriveSearcher()
        {
            Init();
        }
        public void Init()
        {
			PhisicalDrives = new List<PhysicalDrive>();
			using (ManagementClass mc = new ManagementClass("Win32_Diskdrive"))
			{
                ManagementObjectCollection driveCollection = mc.GetInstances();
                foreach (ManagementObject driveObject in driveCollection)
				{
					// A null parent marks a disk as the top of the tree; partitions and logical
					// drives get their creator as parent.
					PhysicalDrive drive = new PhysicalDrive(driveObject, null);
					PhisicalDrives.Add(drive);
					ManagementObjectCollection partitionCollection = driveObject.GetRelated("Win32_DiskPartition");
					foreach (ManagementObject partitionObject in partitionCollection)
					{
						PartitionDrive partition = new PartitionDrive(partitionObject, drive);
						drive.AddPartitionDrive(partition);
						ManagementObjectCollection logicalDiskCollection=partitionObject.GetRelated("Win32_LogicalDisk");
						foreach(ManagementObject lg in logicalDiskCollection)
						{
							LogicalDrive ld=new LogicalDrive(lg,partition);
                            partition.AddLogicalDrive(ld);
						}
					}
				}
			}
        }
    }
}
