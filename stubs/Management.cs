// Stand-in for WMI (System.Management), whose Mono build throws NotImplementedException.
// It serves Win32_DiskDrive, Win32_DiskPartition and Win32_LogicalDisk for the disks named in the
// setting FILERECOVERY_DISKS (image files or devices, separated by ':'), read from their MBR and
// boot sectors. Properties that can't be known from those sectors are left out.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace System.Management
{
	public class ManagementClass : IDisposable
	{
		private readonly string className;

		public ManagementClass(string path)
		{
			className = path;
		}

		public ManagementObjectCollection GetInstances()
		{
			var result = new ManagementObjectCollection();
			// In this stub only Win32_DiskDrive has instances, and any other class gives an empty
			// collection. WMI also lists Win32_DiskPartition and Win32_LogicalDisk here.
			if (className.Equals("Win32_DiskDrive", StringComparison.OrdinalIgnoreCase))
				result.AddRange(Disks.Read());
			return result;
		}

		public void Dispose()
		{
		}
	}

	public class ManagementObjectCollection : List<ManagementObject>
	{
	}

	public class ObjectGetOptions
	{
		/// <summary>
		/// This stub stores the value and never reads it, whereas WMI uses it to return localized
		/// qualifiers.
		/// </summary>
		public bool UseAmendedQualifiers { get; set; }
	}

	public class PropertyData
	{
		public string Name { get; set; }
		public object Value { get; set; }
	}

	public class ManagementObject
	{
		private readonly Dictionary<string, ManagementObjectCollection> related = new Dictionary<string, ManagementObjectCollection>(StringComparer.OrdinalIgnoreCase);

		public ObjectGetOptions Options { get; } = new ObjectGetOptions();
		/// <summary>
		/// This holds only the properties that Set added. WMI lists every property of the class,
		/// with a null value where it has none.
		/// </summary>
		public List<PropertyData> Properties { get; } = new List<PropertyData>();

		public ManagementObjectCollection GetRelated(string relatedClass)
		{
			ManagementObjectCollection objects;
			return related.TryGetValue(relatedClass, out objects) ? objects : new ManagementObjectCollection();
		}

		internal ManagementObject Set(string name, object value)
		{
			Properties.Add(new PropertyData { Name = name, Value = value });
			return this;
		}

		internal void Relate(string relatedClass, ManagementObject other)
		{
			if (!related.ContainsKey(relatedClass))
				related[relatedClass] = new ManagementObjectCollection();
			related[relatedClass].Add(other);
		}
	}

	/// <summary>
	/// Builds the disk, partition and logical disk objects from the disks' first sectors.
	/// </summary>
	internal static class Disks
	{
		private const int SectorSize = 512;

		internal static List<ManagementObject> Read()
		{
			var disks = new List<ManagementObject>();
			char letter = 'C';
			var paths = (Environment.GetEnvironmentVariable("FILERECOVERY_DISKS") ?? "").Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (var path in paths)
			{
				FileStream stream;
				try
				{
					stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				}
				catch (Exception)
				{
					continue;
				}
				using (stream)
				{
					long length = stream.Seek(0, SeekOrigin.End);
					byte[] first = ReadSector(stream, 0);
					var disk = new ManagementObject()
						.Set("Name", path).Set("Caption", Path.GetFileName(path)).Set("Description", "Disk drive")
						.Set("Size", (ulong)length).Set("SystemName", Environment.MachineName).Set("Status", "OK");
					int diskIndex = disks.Count;
					disks.Add(disk);

					// (start sector, sector count, type, boot flag) of each partition.
					var entries = new List<Tuple<long, long, byte, bool>>();
					if (FileSystemOf(first) != null)
						entries.Add(Tuple.Create(0L, length / SectorSize, (byte)0, false));
					else if (first[510] == 0x55 && first[511] == 0xAA)
					{
						for (int e = 446; e < 510; e += 16)
						{
							if (first[e + 4] != 0)
								entries.Add(Tuple.Create((long)BitConverter.ToUInt32(first, e + 8), (long)BitConverter.ToUInt32(first, e + 12), first[e + 4], first[e] == 0x80));
						}
					}

					for (int index = 0; index < entries.Count; index++)
					{
						var entry = entries[index];
						string id = string.Format("Disk #{0}, Partition #{1}", diskIndex, index);
						var partition = new ManagementObject()
							.Set("Name", id).Set("Caption", id).Set("DeviceID", id)
							.Set("DiskIndex", (uint)diskIndex).Set("Index", (uint)index)
							.Set("StartingOffset", (ulong)(entry.Item1 * SectorSize)).Set("Size", (ulong)(entry.Item2 * SectorSize))
							.Set("NumberOfBlocks", (ulong)entry.Item2).Set("BlockSize", (ulong)SectorSize)
							.Set("Bootable", entry.Item4).Set("BootPartition", entry.Item4).Set("PrimaryPartition", entry.Item3 != 0);
						if (entry.Item3 != 0)
							partition.Set("Type", PartitionType(entry.Item3));
						disk.Relate("Win32_DiskPartition", partition);

						byte[] boot = ReadSector(stream, entry.Item1 * SectorSize);
						string fileSystem = FileSystemOf(boot);
						if (fileSystem == null)
							continue;
						string name = letter++ + ":";
						string label = fileSystem == "NTFS" ? "" : Encoding.ASCII.GetString(boot, fileSystem == "FAT32" ? 0x47 : 0x2B, 11).Trim();
						partition.Relate("Win32_LogicalDisk", new ManagementObject()
							.Set("Name", name).Set("Caption", name).Set("DeviceID", name)
							.Set("DriveType", 3u).Set("FileSystem", fileSystem).Set("VolumeName", label)
							.Set("Size", (ulong)(entry.Item2 * SectorSize)));
					}
				}
			}
			return disks;
		}

		private static byte[] ReadSector(FileStream stream, long offset)
		{
			var sector = new byte[SectorSize];
			stream.Position = offset;
			int read, total = 0;
			while (total < SectorSize && (read = stream.Read(sector, total, SectorSize - total)) > 0)
				total += read;
			return sector;
		}

		/// <summary>
		/// The file system a boot sector names, as WMI spells it, or null.
		/// </summary>
		private static string FileSystemOf(byte[] boot)
		{
			if (Encoding.ASCII.GetString(boot, 3, 4) == "NTFS")
				return "NTFS";
			if (Encoding.ASCII.GetString(boot, 0x52, 5) == "FAT32")
				return "FAT32";
			if (Encoding.ASCII.GetString(boot, 0x36, 3) == "FAT")
				return "FAT";
			return null;
		}

		private static string PartitionType(byte type)
		{
			switch (type)
			{
				case 0x01: return "12-bit FAT";
				case 0x04:
				case 0x06:
				case 0x0E: return "16-bit FAT";
				case 0x07: return "Installable File System";
				case 0x0B:
				case 0x0C: return "32-bit FAT";
				case 0x05:
				case 0x0F: return "Extended Partition";
				default: return "Unknown";
			}
		}
	}
}
