/*
 * Builds one partition node from a WMI Win32_DiskPartition object and copies its properties into
 * typed properties, some declared here and some inherited from Drive. PhysicalDriveSearcher
 * creates it with the owning PhysicalDrive as parent and then adds the partition's logical drives
 * through AddLogicalDrive. GetFileSystem hands the parent's name, this partition's starting offset
 * and its size to FileSystem.GetFileSystem. The drive reached through that call is the parent
 * disk, not the logical volume.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Drawing;
using BlackFox.Win32;
using System.Windows.Forms;

namespace FileRecovery.Classes
{
    public class PartitionDrive:Drive
    {
		private Dictionary<ulong, FileSystemElement> fileSystemElements;
		private List<LogicalDrive> logicalDrives;

		/// <summary>
		/// Only properties the WMI object actually carries are copied. A property that is present
		/// but null converts to 0, false, an empty string or DateTime.MinValue.
		/// PowerManagementCapabilities stays null in that case.
		/// </summary>
		public PartitionDrive(ManagementObject mo,Drive parent):base(parent)
		{
			logicalDrives=new List<LogicalDrive>();
		    // Asks WMI for amended qualifiers, the localized descriptive ones, on this object.
		    mo.Options.UseAmendedQualifiers=true;
			// Each property name is tested against every branch and matches at most one. Names
			// with no branch are ignored.
			foreach(PropertyData pd in mo.Properties)
			{
				if(pd.Name.Equals("Access"))
				{
					Access=Convert.ToUInt16(pd.Value);
				}
				if(pd.Name.Equals("Availability"))
				{
					Availability=Convert.ToUInt16(pd.Value);
				}
				if(pd.Name.Equals("BlockSize"))
				{
					BlockSize=Convert.ToUInt64(pd.Value);
				}
				if(pd.Name.Equals("Bootable"))
				{
					Bootable=Convert.ToBoolean(pd.Value);
				}
				if(pd.Name.Equals("BootPartition"))
				{
					BootPartition=Convert.ToBoolean(pd.Value);
				}
				if(pd.Name.Equals("Caption"))
				{
					// Caption, Description, Name, Size, Status, StatusInfo,
					// SystemCreationClassName and SystemName are not declared in this class, so
					// these assignments set inherited members.
					Caption=Convert.ToString(pd.Value);
				}
				if(pd.Name.Equals("ConfigManagerErrorCode"))
				{
					ConfigManagerErrorCode=Convert.ToUInt32(pd.Value);
				}
				if(pd.Name.Equals("ConfigManagerUserConfig"))
				{
					ConfigManagerUserConfig=Convert.ToBoolean(pd.Value);
				}
				if(pd.Name.Equals("CreationClassName"))
				{
					CreationClassName=Convert.ToString(pd.Value);
				}
				if(pd.Name.Equals("Description"))
				{
					Description=Convert.ToString(pd.Value);
				}
				if(pd.Name.Equals("DeviceID"))
				{
					DeviceID=Convert.ToString(pd.Value);
				}
				if(pd.Name.Equals("DiskIndex"))
				{
					DiskIndex=Convert.ToUInt32(pd.Value);
				}
				if(pd.Name.Equals("ErrorCleared"))
				{
					ErrorCleared=Convert.ToBoolean(pd.Value);
				}
				if(pd.Name.Equals("ErrorDescription"))
				{
					ErrorDescription=Convert.ToString(pd.Value);
				}
				if(pd.Name.Equals("ErrorMethodology"))
				{
					ErrorMethodology=Convert.ToString(pd.Value);
				}
				if(pd.Name.Equals("HiddenSectors"))
				{
					HiddenSectors=Convert.ToUInt32(pd.Value);
				}
				if(pd.Name.Equals("Index"))
				{
					Index=Convert.ToUInt32(pd.Value);
				}
				if(pd.Name.Equals("InstallDate"))
				{
					InstallDate=Convert.ToDateTime(pd.Value);
				}
				if(pd.Name.Equals("LastErrorCode"))
				{
					LastErrorCode=Convert.ToUInt32(pd.Value);
				}
				if(pd.Name.Equals("Name"))
				{
					Name=Convert.ToString(pd.Value);
				}
				if(pd.Name.Equals("NumberOfBlocks"))
				{
					NumberOfBlocks=Convert.ToUInt64(pd.Value);
				}
				if(pd.Name.Equals("PNPDeviceID"))
				{
					PNPDeviceID=Convert.ToString(pd.Value);
				}
				if(pd.Name.Equals("PowerManagementCapabilities"))
				{
					// A direct cast, not Convert, so the value must already be a ushort[] or null.
					// Any other type throws InvalidCastException.
					PowerManagementCapabilities=(ushort[])pd.Value;
				}
				if(pd.Name.Equals("PowerManagementSupported"))
				{
					PowerManagementSupported=Convert.ToBoolean(pd.Value);
				}
				if(pd.Name.Equals("PrimaryPartition"))
				{
					PrimaryPartition=Convert.ToBoolean(pd.Value);
				}
				if(pd.Name.Equals("Purpose"))
				{
					Purpose=Convert.ToString(pd.Value);
				}
				if(pd.Name.Equals("RewritePartition"))
				{
					RewritePartition=Convert.ToBoolean(pd.Value);
				}
				if(pd.Name.Equals("Size"))
				{
					// This value and StartingOffset together bound the region that GetFileSystem
					// reads from the parent disk.
					Size=Convert.ToUInt64(pd.Value);
				}
				if(pd.Name.Equals("StartingOffset"))
				{
					StartingOffset=Convert.ToUInt64(pd.Value);
				}
				if(pd.Name.Equals("Status"))
				{
					Status=Convert.ToString(pd.Value);
				}
				if(pd.Name.Equals("StatusInfo"))
				{
					StatusInfo=Convert.ToUInt16(pd.Value);
				}
				if(pd.Name.Equals("SystemCreationClassName"))
				{
					SystemCreationClassName=Convert.ToString(pd.Value);
				}
				if(pd.Name.Equals("SystemName"))
				{
					SystemName=Convert.ToString(pd.Value);
				}
				if(pd.Name.Equals("Type"))
				{
					Type=Convert.ToString(pd.Value);
				}
			}
			fileSystemElements = new Dictionary<ulong, FileSystemElement>();
		}
		/// <summary>
		/// Called by PhysicalDriveSearcher once for each Win32_LogicalDisk related to this
		/// partition.
		/// </summary>
		public void AddLogicalDrive(LogicalDrive ld)
		{
		    logicalDrives.Add(ld);
		}
		/// <summary>
		/// Returns the live list rather than a copy, so a caller's changes alter this partition's
		/// list.
		/// </summary>
		public List<LogicalDrive> GetLogicalDrives()
		{
		    return logicalDrives;
		}
        
		/// <summary>
		/// Every property here has a private setter, so only the constructor's WMI copy sets it. A
		/// property WMI does not supply keeps its type's default.
		/// </summary>
		public ushort Access { get; private set; }
		public ushort Availability {get; private set;}
		public ulong BlockSize {get; private set;}
		public bool Bootable {get; private set;}
		public bool BootPartition {get; private set;}
		public uint ConfigManagerErrorCode {get; private set;}
		public bool ConfigManagerUserConfig {get; private set;}
		public string CreationClassName {get; private set;}
		public string DeviceID {get; private set;}
		public uint DiskIndex {get; private set;}
		public bool ErrorCleared {get; private set;}
		public string ErrorDescription {get; private set;}
		public string ErrorMethodology {get; private set;}
		public uint HiddenSectors {get; private set;}
		public uint Index {get; private set;}
		public DateTime InstallDate {get; private set;}
		public uint LastErrorCode {get; private set;}
		public ulong NumberOfBlocks {get; private set;}
		public string PNPDeviceID {get; private set;}
		public ushort[] PowerManagementCapabilities {get; private set;}
		public bool PowerManagementSupported {get; private set;}
		public bool PrimaryPartition {get; private set;}
		public string Purpose {get; private set;}
		public bool RewritePartition {get; private set;}
		public ulong StartingOffset {get; private set;}
		public string Type {get; private set;}
        public FileSystem GetFileSystem()
        {
            // Both values are converted to long, and Convert.ToInt64 throws OverflowException
            // above long.MaxValue. A partition at offset 1048576 with size 524288000 passes
            // exactly those two numbers, with Parent.Name naming the disk.
            return FileSystem.GetFileSystem(Parent.Name,Convert.ToInt64(StartingOffset),Convert.ToInt64(Size));
        }
    }
}
