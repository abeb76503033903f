using System;
using System.Collections.Generic;
using System.IO;

namespace FileRecovery.Classes
{
    /// <summary>
    /// Shared base for the detected file systems; holds the open drive handle, the partition's byte
    /// offset and the element table built by GetFiles.
    /// </summary>
    public abstract class FileSystem
    {
        /// <summary>
        /// Numbers handed to listed elements start here so they never collide with the two fixed
        /// root references 1 and 2.
        /// </summary>
        public const ulong FileEntryStartNumber = 10000000;
        public const ulong FileEntryRoot_Files = 1;
        public const ulong FileEntryRoot_LostFiles = 2;

        /// <summary>
        /// Относительный путь к диску.
        /// </summary>
        public static string DrivePath { get; set; }
        /// <summary>
        /// Относительный путь к диску.
        /// </summary>
        public string Drive { get; set; }
        /// <summary>
        /// Смещение
        /// </summary>
        public long Offset { get; set; }
        /// <summary>
        /// Длина
        /// </summary>
        public long Length { get; set; }

        /// <summary>
        /// Counts bytes written by RecoverFile; reset to zero at the start of each recovery so a
        /// progress display can poll it.
        /// </summary>
        public long RecoveredProgress; // Текущий прогресс для восстановления диска

        /// <summary>
        /// Polled by the scan and copy loops; setting it stops them after the current sector or
        /// read step.
        /// </summary>
        public bool isCanceled;
        
        public IntPtr Pointer { get; set; }

        public uint BytesPerSector { get; set; }
        public ulong RootDirectoryID { get; set; }
        public Dictionary<ulong, FileSystemElement> Files { get; set; }

        public FileSystem()
        {
            Files = new Dictionary<ulong, FileSystemElement>();
        }

        public abstract Dictionary<ulong, FileSystemElement> GetFiles(string rootName = "Root");

        public abstract void RecoverFile(FileSystemElement FI, string Path);

        private readonly byte[] BytesRead = new byte[512];

        public byte SectorsInCluster { get; set; }

        /// <summary>
        /// Читает байты с диска
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="bytesToRead"> количество читаемых байтов</param>
        /// <param name="offset">смещение от начала диска</param>
        /// <returns></returns>
        protected static byte[] ReadSector(IntPtr handle, long bytesToRead, long offset)
        {
            return SectorReader.Read(handle, bytesToRead, offset);
        }

        /// <summary>
        /// Общее количество секторов на разделе
        /// </summary>
        public ulong TotalSectors { get; set; }

        private static IntPtr OpenDrive(string path)
        {
            // Opens the device for read and write with read and write sharing on an existing path;
            // INVALID_HANDLE_VALUE (-1) is returned on failure.
            return Windows32.CreateFile(path, 3221225472u, 3u, IntPtr.Zero, 3u, 1610612864u, IntPtr.Zero);
        }

        /// <summary>
        /// Возвращает объект файловой системы
        /// </summary>
        public static FileSystem GetFileSystem(string Path, long offset, long length)
        {
            // DrivePath is static, so each call overwrites the path seen by every instance.
            DrivePath = Path;
            var p = OpenDrive(Path);
            // Returns null without reading when the drive could not be opened.
            if (p == Windows32.INVALID_HANDLE_VALUE) return null;
            // Only the first 512 bytes at the partition offset are needed to tell the file system
            // apart.
            var bytes = ReadSector(p, 512, offset);
            var FSO = GetFileSystemInternal(bytes, offset, p);
            if (FSO == null) return null;
            FSO.Drive = DrivePath;
            FSO.Pointer = p;
            FSO.Offset = offset;
            FSO.Length = length;

            return FSO;
        }

        /// <summary>
        /// Определяет файловую систему диска
        /// с адреса 0x52 - стамп fat32
        /// с адреса 0x36 - стамп fat16
        /// 4 байта с адреса 0x03 - стамп ntfs
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="offset">смещение</param>
        /// <returns></returns>
        private static FileSystem GetFileSystemInternal(byte[] bytes, long offset, IntPtr pointer)
        {
            var start = 0x52;
            var stampBytes = new byte[8];
            for (var i = 0; i < stampBytes.Length; i++)
            {
                stampBytes[i] = bytes[start + i];
            }
            var stamp = System.Text.Encoding.ASCII.GetString(stampBytes);
            stamp = stamp.Trim();

            // The FAT32 stamp at 0x52 is checked before the FAT16 stamp at 0x36, so a volume
            // carrying both is read as FAT32.
            if (stamp.Contains("FAT"))
            {
                // A FAT32 stamp builds a FAT32 object that parses the boot sector at once.
                var Fat = new FAT32();
                Fat.Offset = offset;
                // The handle is set first, because ProcessFirstSector reads the FAT through it.
                Fat.Pointer = pointer;
                Fat.ProcessFirstSector(bytes, offset);
                return Fat;
            }

            start = 0x36;
            stampBytes = new byte[8];
            for (var i = 0; i < stampBytes.Length; i++)
            {
                stampBytes[i] = bytes[start + i];
            }
            stamp = System.Text.Encoding.ASCII.GetString(stampBytes);
            stamp = stamp.Trim();

            if (stamp.Contains("FAT"))
            {
                // The FAT16 branch parses the boot sector and reads the FAT the same way.
                var Fat = new FAT16();
                Fat.Offset = offset;
                Fat.Pointer = pointer;
                Fat.ProcessFirstSector(bytes, offset);
                return Fat;
            }

            // NTFS is recognised from the first four bytes at 0x03 only after both FAT stamps
            // fail.
            start = 0x03;
            stampBytes = new byte[4];
            for (var i = 0; i < stampBytes.Length; i++)
            {
                stampBytes[i] = bytes[start + i];
            }
            stamp = System.Text.Encoding.ASCII.GetString(stampBytes);
            stamp = stamp.Trim();

            if (stamp.Contains("NTFS"))
            {
                var Ntfs = new NTFS();
                Ntfs.Offset = offset;
                Ntfs.Init(bytes);
                return Ntfs;
            }
            // Anything else becomes UnknownFS, so this method returns null for no input.
            var Unknown = new UnknownFS();
            Unknown.Offset = offset;
            Unknown.Init(bytes);
            return Unknown;
        }

        ///////////////////////////////////////////////////////////////
        // Абстрактный класс методов и свойств
        ///////////////////////////////////////////////////////////////

        internal abstract void Init(byte[] bytes);

        internal abstract FileRecovery.Enums.FileSystemTypes FileSystemType { get; }
    }
}
