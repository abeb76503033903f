using System.Collections.Generic;
using System.IO;
using System.Linq;
using FileRecovery.Classes;
using Xunit;

/// <summary>
/// Scans and recoveries on the partitions of a disk image, through FileSystem.GetFileSystem as a
/// partition drive calls it.
/// </summary>
public class ScanAndRecoveryTests : IClassFixture<DiskImage>
{
	readonly DiskImage disk;

	public ScanAndRecoveryTests(DiskImage disk)
	{
		this.disk = disk;
	}

	FileSystem Open(int partition)
	{
		return FileSystem.GetFileSystem(disk.DiskPath, DiskImage.Starts[partition] * DiskImage.Sector, DiskImage.Sizes[partition] * DiskImage.Sector);
	}

	static IEnumerable<FileSystemElement> Deleted(FileSystem fileSystem)
	{
		return fileSystem.GetFiles().Values.Where(e => e.IsFile && e.IsDeleted).ToList();
	}

	// FAT16's root and FAT32's "Folder X" sit where faults 6 and 7 of the FAT walk hid them: the
	// root holds 80 files before the deleted one, and the deleted folder's cluster is one below a
	// live folder's.
	[Theory]
	[InlineData(0, "Root/deleted long name.bin 20000", "Docs/report in docs.txt 5000", "Folder X/inside x.txt 3000")]
	[InlineData(1, "Root/deleted long name.bin 20000")]
	[InlineData(2, "Root/deleted long name.bin 20000", "Docs/report in docs.txt 5000", "Folder X/inside x.txt 3000")]
	public void ScanListsDeletedFilesWithLongNamesSizesAndFolders(int partition, params string[] expected)
	{
		var fileSystem = Open(partition);
		var listed = Deleted(fileSystem).Where(e => fileSystem.Files.ContainsKey(e.ParentDirectoryID))
			.Select(e => fileSystem.Files[e.ParentDirectoryID].Name + "/" + e.Name + " " + e.Size).ToList();
		foreach (var file in expected)
			Assert.Contains(file, listed);
	}

	[Theory]
	[InlineData(0, 3)]
	[InlineData(1, 1)]
	[InlineData(2, 3)]
	public void RecoveryWritesTheExactBytes(int partition, int files)
	{
		var contents = new Dictionary<string, byte[]> { { "deleted long name.bin", disk.Big }, { "report in docs.txt", disk.Report }, { "inside x.txt", disk.Inside } };
		var fileSystem = Open(partition);
		int recovered = 0;
		foreach (var element in Deleted(fileSystem).Where(e => contents.ContainsKey(e.Name)))
		{
			string target = Path.Combine(disk.Folder, partition + element.Name);
			fileSystem.RecoverFile(element, target);
			Assert.Equal(contents[element.Name], File.ReadAllBytes(target));
			recovered++;
		}
		Assert.Equal(files, recovered);
	}
}
