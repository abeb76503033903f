using System;
using System.Collections.Generic;
using System.Management;

namespace FileRecovery.Classes
{
    public class PhysicalDrive : Drive
    {
        private List<PartitionDrive> partitionDrives;

        /// <summary>
        /// Copies the WMI disk properties that Drive declares, by name; properties the object lacks
        /// keep their defaults.
        /// </summary>
        public PhysicalDrive(ManagementObject mo, Drive parent) : base(parent)
        {
            partitionDrives = new List<PartitionDrive>();
            mo.Options.UseAmendedQualifiers = true;
            foreach (PropertyData p in mo.Properties)
            {
                // Names are compared with ordinal, case-sensitive Equals, so a property spelled in
                // another case is not copied.
                if (p.Name.Equals("Name"))
                    Name = Convert.ToString(p.Value);
                if (p.Name.Equals("Caption"))
                    Caption = Convert.ToString(p.Value);
                if (p.Name.Equals("Description"))
                    Description = Convert.ToString(p.Value);
                if (p.Name.Equals("Size"))
                    Size = Convert.ToUInt64(p.Value);
                if (p.Name.Equals("SystemName"))
                    SystemName = Convert.ToString(p.Value);
                if (p.Name.Equals("SystemCreationClassName"))
                    SystemCreationClassName = Convert.ToString(p.Value);
                if (p.Name.Equals("Status"))
                    Status = Convert.ToString(p.Value);
                if (p.Name.Equals("StatusInfo"))
                    StatusInfo = Convert.ToUInt16(p.Value);
            }
        }

        public void AddPartitionDrive(PartitionDrive pd)
        {
            partitionDrives.Add(pd);
        }

        /// <summary>
        /// This is the live list, not a copy, so a caller's changes to it show in later calls.
        /// </summary>
        public List<PartitionDrive> GetPartitionDrives()
        {
            return partitionDrives;
        }
    }
}
