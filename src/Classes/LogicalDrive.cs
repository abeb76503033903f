/*
 * Builds a read-only snapshot of one logical drive from a WMI management object. The constructor
 * walks every property the object reports, matches each one by its exact name, and converts the
 * value into the typed property of the same name. Those properties can afterwards be set only
 * inside the class. The parent drive goes straight to the base constructor, so it is set before
 * any property is filled. LocalDriveType re-exposes the numeric DriveType as the program's own
 * drive-type enumeration, with no lookup or validation.
 */
using System;
using System.IO;
using System.Management;

namespace FileRecovery.Classes
{
    /// <summary>
    /// A Drive subtype whose state is filled once, from WMI, at construction and is read-only from
    /// outside.
    /// </summary>
    public class LogicalDrive : Drive
    {
        /// <summary>
        /// Only names that appear in mo.Properties are assigned, so a property the object does not
        /// report keeps its default: 0, false or null. Names not tested below are ignored. Each
        /// Equals is an exact, case-sensitive comparison, and the tested names are distinct, so a
        /// property matches at most one branch even though every if runs for every property.
        /// </summary>
        public LogicalDrive(ManagementObject mo, Drive parent) : base(parent)
        {
            // Asks WMI to return amended, locale-specific qualifier data with the object; it is
            // set before Properties is enumerated.
            mo.Options.UseAmendedQualifiers = true;
            foreach (PropertyData p in mo.Properties)
            {
                // The numeric Convert calls turn a null property value into 0, so a property WMI
                // reports without a value reads as zero rather than failing.
                if (p.Name.Equals("Access"))
                    Access = Convert.ToUInt16(p.Value);
                if (p.Name.Equals("Availability"))
                    Availability = Convert.ToUInt16(p.Value);
                if (p.Name.Equals("BlockSize"))
                    BlockSize = Convert.ToUInt16(p.Value);
                if (p.Name.Equals("Caption"))
                    Caption = Convert.ToString(p.Value);
                if (p.Name.Equals("Compressed"))
                    Compressed = Convert.ToBoolean(p.Value);
                if (p.Name.Equals("ConfigManagerErrorCode"))
                    ConfigManagerErrorCode = Convert.ToUInt32(p.Value);
                if (p.Name.Equals("ConfigManagerUserConfig"))
                    ConfigManagerUserConfig = Convert.ToBoolean(p.Value);
                if (p.Name.Equals("CreationClassName"))
                    CreationClassName = Convert.ToString(p.Value);
                if (p.Name.Equals("Description"))
                    Description = Convert.ToString(p.Value);
                if (p.Name.Equals("DeviceID"))
                    DeviceID = Convert.ToString(p.Value);
                if (p.Name.Equals("DriveType"))
                    DriveType = Convert.ToUInt32(p.Value);
                if (p.Name.Equals("ErrorCleared"))
                    ErrorCleared = Convert.ToBoolean(p.Value);
                if (p.Name.Equals("ErrorDescription"))
                    ErrorDescription = Convert.ToString(p.Value);
                if (p.Name.Equals("ErrorMethodology"))
                    ErrorMethodology = Convert.ToString(p.Value);
                if (p.Name.Equals("FileSystem"))
                    FileSystem = Convert.ToString(p.Value);
                if (p.Name.Equals("FreeSpace"))
                    FreeSpace = Convert.ToUInt64(p.Value);
                // Convert.ToDateTime maps a null value to DateTime.MinValue.
                if (p.Name.Equals("InstallDate"))
                    InstallDate = Convert.ToDateTime(p.Value)
;
                if (p.Name.Equals("LastErrorCode"))
                    LastErrorCode = Convert.ToUInt32(p.Value);
                if (p.Name.Equals("MaximumComponentLength"))
                    MaximumComponentLength = Convert.ToUInt32(p.Value);
                if (p.Name.Equals("MediaType"))
                    MediaType = Convert.ToUInt32(p.Value);
                if (p.Name.Equals("Name"))
                    Name = Convert.ToString(p.Value);
                if (p.Name.Equals("NumberOfBlocks"))
                    NumberOfBlocks = Convert.ToUInt64(p.Value);
                if (p.Name.Equals("PNPDeviceID"))
                    PNPDeviceID = Convert.ToString(p.Value);
                // Unlike every other branch, this is a plain cast rather than a Convert call, so a
                // null value leaves the array null.
                if (p.Name.Equals("PowerManagementCapabilities"))
                    PowerManagementCapabilities = (ushort[])p.Value;
                if (p.Name.Equals("PowerManagementSupported"))
                    PowerManagementSupported = Convert.ToBoolean(p.Value);
                if (p.Name.Equals("ProviderName"))
                    ProviderName = Convert.ToString(p.Value);
                if (p.Name.Equals("Purpose"))
                    Purpose = Convert.ToString(p.Value);
                if (p.Name.Equals("QuotasDisabled"))
                    QuotasDisabled = Convert.ToBoolean(p.Value);
                if (p.Name.Equals("QuotasIncomplete"))
                    QuotasIncomplete = Convert.ToBoolean(p.Value);
                if (p.Name.Equals("QuotasRebuilding"))
                    QuotasRebuilding = Convert.ToBoolean(p.Value);
                if (p.Name.Equals("Size"))
                    Size = Convert.ToUInt64(p.Value);
                if (p.Name.Equals("Status"))
                    Status = Convert.ToString(p.Value);
                if (p.Name.Equals("StatusInfo"))
                    StatusInfo = Convert.ToUInt16(p.Value);
                if (p.Name.Equals("SupportsDiskQuotas"))
                    SupportsDiskQuotas = Convert.ToBoolean(p.Value);
                if (p.Name.Equals("SupportsFileBasedCompression"))
                    SupportsFileBasedCompression = Convert.ToBoolean(p.Value);
                if (p.Name.Equals("SystemCreationClassName"))
                    SystemCreationClassName = Convert.ToString(p.Value);
                if (p.Name.Equals("SystemName"))
                    SystemName = Convert.ToString(p.Value);
                if (p.Name.Equals("VolumeDirty"))
                    VolumeDirty = Convert.ToBoolean(p.Value);
                if (p.Name.Equals("VolumeName"))
                    VolumeName = Convert.ToString(p.Value);
                if (p.Name.Equals("VolumeSerialNumber"))
                    VolumeSerialNumber = Convert.ToString(p.Value);
            }
        }

        /// <summary>
        /// These hold the converted WMI values, or their type defaults when the property was
        /// absent; nothing outside the constructor changes them.
        /// </summary>
        public ushort Access { get; private set; }
        public ushort Availability { get; private set; }
        public ushort BlockSize { get; private set; }
        public bool Compressed { get; private set; }
        public UInt32 ConfigManagerErrorCode { get; private set; }
        public bool ConfigManagerUserConfig { get; private set; }
        public string CreationClassName { get; private set; }
        public string DeviceID { get; private set; }
        public UInt32 DriveType { get; private set; }

        /// <summary>
        /// Casts the stored number without any range check, so a value with no matching member
        /// comes back as an undefined enum value rather than an error.
        /// </summary>
        public Enums.DriveType LocalDriveType
        {
            get { return (Enums.DriveType)DriveType; }
        } 

        public bool ErrorCleared { get; private set; }
        public string ErrorDescription { get; private set; }
        public string ErrorMethodology { get; private set; }
        public string FileSystem { get; private set; }
        public UInt64 FreeSpace { get; private set; }
        public DateTime InstallDate { get; private set; }
        public UInt32 LastErrorCode { get; private set; }
        public UInt32 MaximumComponentLength { get; private set; }
        public UInt32 MediaType { get; private set; }
        public UInt64 NumberOfBlocks { get; private set; }
        public string PNPDeviceID { get; private set; }
        public ushort[] PowerManagementCapabilities { get; private set; }
        public bool PowerManagementSupported { get; private set; }
        public string ProviderName { get; private set; }
        public string Purpose { get; private set; }
        public bool QuotasDisabled { get; private set; }
        public bool QuotasIncomplete { get; private set; }
        public bool QuotasRebuilding { get; private set; }
        public bool SupportsDiskQuotas { get; private set; }
        public bool SupportsFileBasedCompression { get; private set; }
        public bool VolumeDirty { get; private set; }
        public string VolumeName { get; private set; }
        public string VolumeSerialNumber { get; private set; }
    }
}
