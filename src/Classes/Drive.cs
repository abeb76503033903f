/*
 * Describes one node in a drive tree: display properties that a property grid shows as read-only,
 * and a link to the parent node. GetPartitions checks the node's runtime type to find the
 * partition drives behind it. A partition returns itself, a logical drive returns its parent when
 * that parent is a partition, and a physical drive returns the list from GetPartitionDrives.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace FileRecovery.Classes
{
    public class Drive
    {
        public Rectangle Rectangle;

        //
        // Properties
        //
        [ReadOnly(true)]
        public string Name { get; set; }

        [ReadOnly(true)]
        public string Caption { get; set; }

        [ReadOnly(true)]
        public string Description { get; set; }

        [ReadOnly(true)]
        public ulong Size { get; set; }

        [ReadOnly(true)]
        public string SystemName { get; set; }

        [ReadOnly(true)]
        public string SystemCreationClassName { get; set; }

        [ReadOnly(true)]
        public string Status { get; set; }

        [ReadOnly(true)]
        public ushort StatusInfo { get; set; }
        
        /// <summary>
        /// Null at the root of the tree; GetPartitions relies on it for logical drives.
        /// </summary>
        [ReadOnly(true)]
        public Drive Parent { get; set; }

        /// <summary>
        /// Конструктор класса
        /// </summary>
        public Drive(Drive _parent)
        { 
            Parent = _parent;
        }

        public override string ToString()
        {
            return $"{Name} [{Utils.SizeToStr((long)Size)}]";
        }

        public List<PartitionDrive> GetPartitions()
        {
            var Drives = new List<PartitionDrive>();

            if (this is PartitionDrive)
            {
                Drives.Add(this as PartitionDrive);
            }
            else if (this is LogicalDrive)
            {
                // A logical drive whose parent is missing or is not a partition yields an empty
                // list.
                if (Parent != null && Parent is PartitionDrive)
                {
                    Drives.Add(Parent as PartitionDrive);
                }
            }
            else if (this is PhysicalDrive)
            {
                Drives.AddRange((this as PhysicalDrive).GetPartitionDrives());
            }
            return Drives;
        }
    }
}
