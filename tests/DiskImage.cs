using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

/// <summary>
/// A disk image made at run time with an MBR and three partitions: FAT32 (type c), NTFS (7) and
/// FAT16 (6), each with files copied in and some of them deleted: 22 deleted files in all. On NTFS
/// one is in two pieces, one has a named stream and one has a name that runs past the first 512
/// bytes of its MFT record.
/// </summary>
public class DiskImage : IDisposable
{
	public const long Sector = 512;
	public static readonly long[] Starts = { 2048, 133120, 165888 };
	public static readonly long[] Sizes = { 131072, 32768, 131072 };

	public readonly string Folder = Path.Combine(Path.GetTempPath(), "filerecovery-" + Guid.NewGuid().ToString("N"));
	public string DiskPath { get { return Path.Combine(Folder, "disk.img"); } }
	public const string LongName = "a file name long enough to run past the first 512 bytes of its MFT record, where the update sequence number stands in for the last two bytes of the block, until they are put back.txt";
	public readonly byte[] Big = Random(20000, 1), Report = Random(5000, 2), Inside = Random(3000, 3), Notes = Random(700, 4), Pieces = Random(30000, 5);

	public DiskImage()
	{
		Directory.CreateDirectory(Folder);
		File.WriteAllBytes(Path.Combine(Folder, "big.bin"), Big);
		File.WriteAllBytes(Path.Combine(Folder, "report.txt"), Report);
		File.WriteAllBytes(Path.Combine(Folder, "inside.txt"), Inside);
		File.WriteAllBytes(Path.Combine(Folder, "notes.md"), Notes);
		File.WriteAllBytes(Path.Combine(Folder, "pieces.bin"), Pieces);
		Run(@"
truncate -s 150M disk.img
printf 'label: dos\nstart=2048,size=131072,type=c\nstart=133120,size=32768,type=7\nstart=165888,size=131072,type=6\n' | sfdisk -q disk.img
truncate -s 64M p1.img p3.img; truncate -s 16M p2.img
mkfs.fat -F 32 -s 1 -n FATTHIRTY p1.img; mkfs.fat -F 16 -s 4 -n FATSIXTEEN p3.img; mkntfs -q -F -Q p2.img
for p in p1 p3; do
  mmd -i $p.img ::Docs '::Folder X' '::Folder Y'
  for i in $(seq 10 89); do mcopy -i $p.img report.txt ::filler_file_number_$i.txt; done
  mcopy -i $p.img big.bin '::deleted long name.bin'; mcopy -i $p.img report.txt '::Docs/report in docs.txt'
  mcopy -i $p.img inside.txt '::Folder X/inside x.txt'; mcopy -i $p.img notes.md ::notes.md
  for i in 1 2 3 4 5; do mcopy -i $p.img inside.txt ::Docs/note_$i.frdoc; done
  mdel -i $p.img '::deleted long name.bin' '::Docs/report in docs.txt' '::Folder X/inside x.txt' '::Docs/note_*.frdoc' ::notes.md; mrd -i $p.img '::Folder X'
done
ntfscp -q -f p2.img big.bin 'deleted long name.bin'
ntfscp -q -f p2.img inside.txt 'in pieces.bin'; ntfscp -q -f p2.img inside.txt between.bin; ntfscp -q -f p2.img pieces.bin 'in pieces.bin'
ntfscp -q -f p2.img inside.txt 'file with stream.bin'; ntfscp -q -f -N info p2.img big.bin 'file with stream.bin'
ntfscp -q -f p2.img report.txt '" + LongName + "'");
		// The long name is found by its first part: the record holds the update sequence number
		// in place of two of its bytes.
		foreach (var name in new[] { "deleted long name.bin", "in pieces.bin", "file with stream.bin", LongName.Substring(0, 100) })
			DeleteFromNtfs(Path.Combine(Folder, "p2.img"), name);
		Run("for i in 1 2 3; do dd if=p$i.img of=disk.img bs=512 seek=$(echo 0 2048 133120 165888 | cut -d' ' -f$((i+1))) conv=notrunc,sparse status=none; done; rm p1.img p2.img p3.img");
	}

	public static byte[] Random(int size, int seed)
	{
		var bytes = new byte[size];
		new Random(seed).NextBytes(bytes);
		return bytes;
	}

	/// <summary>
	/// Deletes a file on NTFS the way the system leaves it: the in-use flag (byte 22) of its MFT
	/// record is cleared.
	/// </summary>
	static void DeleteFromNtfs(string image, string name)
	{
		var bytes = File.ReadAllBytes(image);
		var wanted = Encoding.Unicode.GetBytes(name);
		for (int record = 0; record + 1024 <= bytes.Length; record += 1024)
		{
			if (Encoding.ASCII.GetString(bytes, record, 4) != "FILE")
				continue;
			var text = new byte[1024];
			Array.Copy(bytes, record, text, 0, 1024);
			for (int i = 0; i + wanted.Length <= 1024; i++)
			{
				if (text.Skip(i).Take(wanted.Length).SequenceEqual(wanted))
				{
					bytes[record + 22] &= 0xFE;
					File.WriteAllBytes(image, bytes);
					return;
				}
			}
		}
		throw new InvalidOperationException(name + " is not on the NTFS image");
	}

	public void Run(string script)
	{
		File.WriteAllText(Path.Combine(Folder, "make.sh"), script);
		var info = new ProcessStartInfo("bash", "-e make.sh")
		{
			WorkingDirectory = Folder,
			UseShellExecute = false,
			RedirectStandardError = true,
			RedirectStandardOutput = true,
		};
		using (var process = Process.Start(info))
		{
			string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
			process.WaitForExit();
			Assert.True(process.ExitCode == 0, output);
		}
	}

	public virtual void Dispose()
	{
		Directory.Delete(Folder, true);
	}
}
