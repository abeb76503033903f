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

	// FAT16's root and FAT32's "Folder X" sit where a wrong FAT walk misses them: the root holds
	// 80 files before the deleted one, and the deleted folder's cluster is one below a live
	// folder's. notes.md has a short name only; the NTFS stream is not the file's size. The
	// listing is the second one of the volume.
	[Theory]
	[InlineData(0, "Root/deleted long name.bin 20000", "Docs/report in docs.txt 5000", "Folder X/inside x.txt 3000", "Root/_OTES.MD 700")]
	[InlineData(1, "Root/deleted long name.bin 20000", "Root/file with stream.bin 3000", "Root/" + DiskImage.LongName + " 5000")]
	[InlineData(2, "Root/deleted long name.bin 20000", "Docs/report in docs.txt 5000", "Folder X/inside x.txt 3000", "Root/_OTES.MD 700")]
	public void ScanListsDeletedFilesWithLongNamesSizesAndFolders(int partition, params string[] expected)
	{
		var fileSystem = Open(partition);
		Deleted(fileSystem);
		var listed = Deleted(fileSystem).Where(e => fileSystem.Files.ContainsKey(e.ParentDirectoryID))
			.Select(e => fileSystem.Files[e.ParentDirectoryID].Name + "/" + e.Name + " " + e.Size).ToList();
		foreach (var file in expected)
			Assert.Contains(file, listed);
	}

	// Each file is written over a longer one.
	[Theory]
	[InlineData(0, 4)]
	[InlineData(1, 3)]
	[InlineData(2, 4)]
	public void RecoveryWritesTheExactBytes(int partition, int files)
	{
		var contents = new Dictionary<string, byte[]> { { "deleted long name.bin", disk.Big }, { "report in docs.txt", disk.Report }, { "inside x.txt", disk.Inside },
			{ "_OTES.MD", disk.Notes }, { "in pieces.bin", disk.Pieces }, { "file with stream.bin", disk.Inside } };
		var fileSystem = Open(partition);
		int recovered = 0;
		foreach (var element in Deleted(fileSystem).Where(e => contents.ContainsKey(e.Name)))
		{
			string target = Path.Combine(disk.Folder, partition + element.Name);
			File.WriteAllBytes(target, new byte[40000]);
			fileSystem.RecoverFile(element, target);
			Assert.Equal(contents[element.Name], File.ReadAllBytes(target));
			recovered++;
		}
		Assert.Equal(files, recovered);
	}

	[Fact]
	public void ADriveThatCannotBeOpenedHasNoFileSystem()
	{
		Assert.Null(FileSystem.GetFileSystem(Path.Combine(disk.Folder, "missing.img"), 0, 0));
	}

	// The FAT32 class reads a FAT16 volume too: folders and files after the root region.
	[Fact]
	public void Fat32ReadsAFat16Volume()
	{
		var boot = new byte[512];
		using (var stream = File.OpenRead(disk.DiskPath))
		{
			stream.Position = DiskImage.Starts[2] * DiskImage.Sector;
			stream.Read(boot, 0, boot.Length);
		}
		var fat = new FAT32 { Pointer = Open(2).Pointer, Offset = DiskImage.Starts[2] * DiskImage.Sector };
		fat.ProcessFirstSector(boot, fat.Offset);
		var report = Deleted(fat).Single(e => e.Name == "report in docs.txt");
		string target = Path.Combine(disk.Folder, "fat16 report.txt");
		fat.RecoverFile(report, target);
		Assert.Equal(disk.Report, File.ReadAllBytes(target));
	}
}
