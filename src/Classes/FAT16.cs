/*
 * Reads a FAT volume through the handle and byte offset set on the FileSystem base, and lists and
 * recovers its files. ProcessFirstSector must run first: it turns the boot sector into layout
 * values, picks FAT12, FAT16 or FAT32 from the cluster count, and loads the first FAT into
 * FatClusters. GetFiles then walks the directories from the root and numbers every entry from one
 * shared counter. ProcessedClusters keeps any cluster from being scanned twice in one walk.
 * RecoverFile writes a file either by following its cluster runs or by reading consecutive sectors
 * from its first sector.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace FileRecovery.Classes
{
    /// <summary>
    /// The FAT16 class.
    /// </summary>
    public class FAT16 : FileSystem
    {
        /// <summary>
        /// Gets or sets the FAT type.
        /// </summary>
        public FileRecovery.Enums.FileSystemTypes FATType { get; set; }

        /// <summary>
        /// Clusters already scanned as directory data; checking it stops the walk from revisiting a
        /// cluster reached by two paths or a loop. Each listing starts it afresh.
        /// </summary>
        public List<uint> ProcessedClusters = new List<uint>();

        /// <summary>
        /// A directory entry whose first byte is in this list ends the scan of the whole directory,
        /// the same as a zero first byte does.
        /// </summary>
        public static List<int> Breaks = new List<int> { 0, 34, 42, 43, 44, 47, 58, 59, 60, 61, 62, 63, 91, 92, 93, 124 };
        /// <summary>
        /// FATType stays Unknown until ProcessFirstSector classifies the volume.
        /// </summary>
        public FAT16()
        {
            FATType = FileRecovery.Enums.FileSystemTypes.Unknown;
            FatClusters = new Dictionary<uint, uint>();
            FileSectors = new Dictionary<UInt64, UInt64>();
        }

        /// <summary>
        /// Gets or sets the fat clusters.
        /// </summary>
        public Dictionary<uint, uint> FatClusters { get; set; }

        /// <summary>
        /// Gets or sets the file sectors.
        /// </summary>
        private Dictionary<UInt64, UInt64> FileSectors { get; set; }

        /// <summary>
        /// Boot-sector fields and the layout derived from them, counted in sectors from the start
        /// of the volume unless the name says otherwise; ProcessFirstSector fills them all.
        /// </summary>
        public UInt64 BPB_RootEntCnt { get; set; }
        public UInt64 BPB_TotSec16 { get; set; }
        public UInt64 BPB_TotSec32 { get; set; }
        public UInt64 FATSz { get; set; }
        public UInt64 BPB_FATSz16 { get; set; }
        public UInt64 BPB_FATSz32 { get; set; }
        public UInt64 BPB_ResvdSecCnt { get; set; }
        public UInt64 BPB_NumFATs { get; set; }
        public UInt64 RootDirSectors { get; set; }
        public UInt64 FirstDataSector { get; set; }
        public UInt64 DataSec { get; set; }
        public UInt64 CountOfClusters { get; set; }
        public UInt64 TotalSects { get; set; }
        public UInt64 FirstClusterSector { get; set; }
        /// <summary>
        /// Set only on the FAT32 path, where the root directory is a cluster chain and not a fixed
        /// region.
        /// </summary>
        public UInt32 FAT32_BPB_RootClus { get; set; }
        public ulong RootDirectorySector { get; set; }
                
        /// <summary>
        /// Reads the standard BPB fields at fixed offsets and derives the layout. For example,
        /// 512-byte sectors, 4 sectors per cluster, 1 reserved sector, 2 FATs of 200 sectors, 512
        /// root entries and 131072 sectors give RootDirSectors 32 and FirstDataSector 433. They
        /// also give 32659 clusters, which means FAT16, with RootDirectorySector 401 and
        /// FirstClusterSector 425.
        /// </summary>
        public void ProcessFirstSector(byte[] bytes, long offset)
        {
            //параметры
            BytesPerSector = BitConverter.ToUInt16(bytes, 11);
            SectorsInCluster = bytes[13];
            BPB_ResvdSecCnt = BitConverter.ToUInt16(bytes, 14);
            BPB_NumFATs = bytes[16];
            BPB_RootEntCnt = BitConverter.ToUInt16(bytes, 17);
            BPB_TotSec16 = BitConverter.ToUInt16(bytes, 19);
            BPB_TotSec32 = BitConverter.ToUInt32(bytes, 32);
            BPB_FATSz16 = BitConverter.ToUInt16(bytes, 22);
            BPB_FATSz32 = BitConverter.ToUInt32(bytes, 36);

            // These checks rule out the zero divisors used below, and they keep every sector a
            // whole number of 32-byte directory entries.
            if (BytesPerSector == 0 || BytesPerSector % 32 != 0 || SectorsInCluster == 0)
                throw new InvalidDataException("The boot sector specifies an invalid sector or cluster size.");

            //расчет
            if (BPB_RootEntCnt != 0)
            {
                // Rounds up, so that a partly filled last sector of root entries still counts; 512
                // entries of 32 bytes at 512 bytes per sector give 32.
                RootDirSectors = (((BPB_RootEntCnt * 32) + (BytesPerSector - 1)) / BytesPerSector);
            }

            FATSz = (BPB_FATSz16 != 0) ? BPB_FATSz16 : BPB_FATSz32;
            FirstDataSector = BPB_ResvdSecCnt + (BPB_NumFATs * FATSz) + RootDirSectors;

            TotalSects = (BPB_TotSec16 != 0) ? BPB_TotSec16 : BPB_TotSec32;
            // Keeps the unsigned subtraction below from wrapping to a huge cluster count.
            if (FirstDataSector > TotalSects)
                throw new InvalidDataException("The boot sector specifies an invalid volume layout.");
            UInt64 DataSectors = TotalSects - (BPB_ResvdSecCnt + (BPB_NumFATs * FATSz) + RootDirSectors);
            CountOfClusters = DataSectors / SectorsInCluster;

            // The FAT type is chosen by the number of data clusters alone: under 4085 is FAT12,
            // under 65525 is FAT16, anything larger is FAT32.
            if (CountOfClusters < 4085)
            { //Тип 12
                FATType = FileRecovery.Enums.FileSystemTypes.FAT12;
            }
            else if (CountOfClusters < 65525)
            { //Тип 16
                FATType = FileRecovery.Enums.FileSystemTypes.FAT16;
                // On FAT16 the fixed root directory directly follows the FATs, and cluster n
                // starts at FirstDataSector + (n - 2) * SectorsInCluster, after the root region.
                RootDirectorySector = BPB_ResvdSecCnt + (BPB_NumFATs * FATSz);
                FirstClusterSector = FirstDataSector - 2UL * SectorsInCluster;
            }
            else
            { //Тип 32
                FATType = FileRecovery.Enums.FileSystemTypes.FAT32;

                FATSz = BitConverter.ToUInt32(bytes, 36);
                FAT32_BPB_RootClus = BitConverter.ToUInt32(bytes, 44);
                RootDirectorySector = BPB_ResvdSecCnt + (BPB_NumFATs * FATSz);
                // Chosen so that cluster n starts at FirstClusterSector + n * SectorsInCluster and
                // the root cluster lands on RootDirectorySector. For example, root cluster 2, 8
                // sectors per cluster and root sector 1000 give a base of 984.
                FirstClusterSector = RootDirectorySector - (FAT32_BPB_RootClus * SectorsInCluster);
            }

            // Rejects a FAT size larger than the volume before ReadFatClusters loops over FATSz
            // sectors.
            if (FATSz > TotalSects)
                throw new InvalidDataException("The boot sector specifies an invalid FAT size.");

            // ReadFatClusters reads through the Pointer and Offset properties, so both must
            // already be set when this runs.
            ReadFatClusters(offset);
        }

        /// <summary>
        /// Reads the fat clusters.
        /// </summary>
        /// <param name="offset">The offset.</param>
        public void ReadFatClusters(long offset)
        {
            byte[] bytes;
            uint clusterIndex = 0;
            UInt16 cluster = 0;

            // Reads the first FAT one sector at a time, starting right after the reserved sectors.
            for (long i = 0; i < (long)FATSz; i++)
            {
                bytes = ReadSector(Pointer, BytesPerSector, Offset + ((long)BPB_ResvdSecCnt + i) * BytesPerSector);

                // Only FAT16 entries are decoded, so on FAT12 and FAT32 FatClusters stays empty
                // and every chain stops at its first cluster. With 512-byte sectors, FAT sector i
                // holds clusters 256*i to 256*i+255.
                if (FATType == FileRecovery.Enums.FileSystemTypes.FAT16)
                {
                    // Two bytes per entry; clusterIndex is the cluster number, so the map covers
                    // the whole first FAT in order.
                    for (var j = 0; j < BytesPerSector && j + 2 <= bytes.Length; j += 2)
                    {
                        cluster = BitConverter.ToUInt16(bytes, j);
                        FatClusters[clusterIndex] = cluster;
                        clusterIndex++;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the data runs.
        /// </summary>
        /// <param name="StartCluster">The start cluster number</param>
        /// <returns>A list of DataRun objects.</returns>
        public List<DataRun> GetFATDataRuns(uint StartCluster)
        {
            // The cap of uint.MaxValue lets the chain run until it ends.
            return GetFATDataRuns(StartCluster, uint.MaxValue);
        }

        /// <summary>
        /// Gets the fat data runs.
        /// </summary>
        /// <param name="StartCluster">The start cluster.</param>
        /// <param name="max">The max.</param>
        /// <returns>A list of DataRun objects.</returns>
        public List<DataRun> GetFATDataRuns(uint StartCluster, uint max)
        {
            var FATDataRuns = new List<DataRun>();
            var ClusterChain = new List<uint>();
            // Data clusters are numbered 2 to CountOfClusters + 1; a start cluster past them yields
            // an empty list.
            if (StartCluster < CountOfClusters + 2)
            {
                ClusterChain.Add(StartCluster);
                if (FATType == FileRecovery.Enums.FileSystemTypes.FAT16)
                {
                    uint next;
                    // Values 0xFFF8 and up are FAT16 end-of-chain marks; a missing or free entry
                    // (below 2) also ends the chain.
                    while (FatClusters.TryGetValue(StartCluster, out next) && next >= 2 && next < 0xFFF8)
                    {
                        // A cluster already in the chain means a loop, so the walk stops before
                        // repeating it.
                        if (ClusterChain.Contains(next))
                        {
                            break;
                        }
                        ClusterChain.Add(next);
                        StartCluster = next;

                        // The check runs after each add, so the chain holds at most max + 1
                        // clusters; a cap of 100 allows 101.
                        if (ClusterChain.Count > max)
                        {
                            break;
                        }
                    }
                }

                // Folds the chain into runs of consecutive clusters. For example, the chain 5, 6,
                // 7, 10, 11 becomes the runs (5, length 3) and (10, length 2).
                var DR = new DataRun();
                DR.StartCluster = ClusterChain[0];
                DR.Length = 1;

                for (var i = 1; i < ClusterChain.Count; i++)
                {
                    // A cluster that does not directly follow the current run closes that run and
                    // starts a new one of length 1.
                    if (DR.StartCluster + DR.Length != ClusterChain[i])
                    {
                        FATDataRuns.Add(
                            new DataRun { Length = DR.Length, StartCluster = DR.StartCluster });
                        DR = new DataRun();
                        DR.StartCluster = ClusterChain[i];
                        DR.Length = 1;
                    }
                    else
                    {
                        DR.Length++;
                    }
                }
                // The last open run is always added, so a valid start cluster with no successors
                // still yields one run of length 1.
                FATDataRuns.Add(DR);
            }

            return FATDataRuns;
        }

        /// <summary>
        /// Gets the fat entity.
        /// </summary>
        /// <param name="bytes">The bytes.</param>
        /// <returns>The FatEntity object.</returns>
        public FatEntity GetFatEntity(byte[] bytes)
        {
            // Decodes one 32-byte short directory entry; the 11 name bytes are an 8-character base
            // and a 3-character extension with no dot.
            var fatEntity = new FatEntity();

            var encoding = System.Text.Encoding.ASCII;
            var name = encoding.GetString(bytes, 0, 11);
            fatEntity.Name = name.Trim();

            fatEntity.Attribute = (FileRecovery.Enums.Attributes)bytes[11];
            // A short name that is not a directory and has an extension is split into its 8-char
            // base and its extension of up to 3 chars, with a dot.
            if (((byte)fatEntity.Attribute & 0x10) == 0 && name.Substring(8).Trim().Length > 0)
            {
                fatEntity.Name = name.Substring(0, 8).Trim() + "." + name.Substring(8, 3).Trim();
            }

            // The first cluster is split into a low word at offset 26 and a high word at offset
            // 20; the listing code uses only the low word.
            fatEntity.DIR_FstClusLO = BitConverter.ToUInt16(bytes, 26);
            fatEntity.DIR_FstClusHI = BitConverter.ToUInt16(bytes, 20);

            // Each timestamp pairs a date word with a time word: creation uses 16 and 14, write
            // uses 24 and 22, and last access has a date only.
            fatEntity.DateCreated = FatEntity.GetDateTime(BitConverter.ToUInt16(bytes, 16), BitConverter.ToUInt16(bytes, 14));
            fatEntity.LastAccess = FatEntity.GetDateTime(BitConverter.ToUInt16(bytes, 18), 0);
            fatEntity.DateWrite = FatEntity.GetDateTime(BitConverter.ToUInt16(bytes, 24), BitConverter.ToUInt16(bytes, 22));

            fatEntity.FileSize = BitConverter.ToUInt32(bytes, 28);

            // In FAT a deleted entry has its first name byte overwritten with 0xE5, so that
            // character is shown as an underscore.
            if (bytes[0] == 0xE5)
            {
                fatEntity.IsDeleted = true;
                fatEntity.Name = "_" + fatEntity.Name.Substring(1);

            }

            return fatEntity;
        }

        /// <summary>
        /// Builds an entry whose name comes from its long-name parts; the dates, size and cluster
        /// still come from the short entry in bytes.
        /// </summary>
        public FatEntity GetFatEntity(byte[] bytes, List<PartLongName> Names)
        {
            var fatEntity = new FatEntity();
            var Name = string.Empty;

            // Each long-name part holds 13 UTF-16 characters: 10 bytes at offset 1, 12 at offset
            // 14 and 4 at offset 28. Names must come in reading order.
            foreach (PartLongName PLN in Names)
            {
                var encoding = System.Text.Encoding.Unicode;
                Name += encoding.GetString(PLN.bytes, 1, 10);
                Name += encoding.GetString(PLN.bytes, 14, 12);
                Name += encoding.GetString(PLN.bytes, 28, 4);
            }
            // The name ends at the first NUL, and the padding stored after it is dropped.
            if (Name.IndexOf('\0') != -1)
                Name = Name.Substring(0, Name.IndexOf('\0')).Trim();

            fatEntity.Name = Name.Trim();
            fatEntity.Attribute = (FileRecovery.Enums.Attributes)bytes[11];
            fatEntity.DIR_FstClusLO = BitConverter.ToUInt16(bytes, 26);
            fatEntity.DIR_FstClusHI = BitConverter.ToUInt16(bytes, 20);
            fatEntity.DateCreated = FatEntity.GetDateTime(BitConverter.ToUInt16(bytes, 16), BitConverter.ToUInt16(bytes, 14));
            fatEntity.LastAccess = FatEntity.GetDateTime(BitConverter.ToUInt16(bytes, 18), 0);
            fatEntity.DateWrite = FatEntity.GetDateTime(BitConverter.ToUInt16(bytes, 24), BitConverter.ToUInt16(bytes, 22));

            fatEntity.FileSize = BitConverter.ToUInt32(bytes, 28);

            if (bytes[0] == 0xE5)
            {
                fatEntity.IsDeleted = true;
                // Only a long name whose first character has code 0xE5 is changed, so most long
                // names of deleted files stay whole.
                if (fatEntity.Name.Length > 0 && fatEntity.Name[0] == 0xE5)
                    fatEntity.Name = "_" + fatEntity.Name.Substring(1);
            }

            return fatEntity;
        }

        /// <summary>
        /// Processes the fat directories.
        /// </summary>
        /// <param name="SectorNumber">The sector number.</param>
        /// <returns>The dictionary of processed entities.</returns>
        private Dictionary<ulong, FileSystemElement> ProcessFATDirectories(UInt64 SectorNumber, ref UInt64 StartNumber, FileSystemElement Parent)
        {
            // Lists one directory, given by its first sector. It follows the directory's cluster
            // chain, gathers its entries, builds elements from them and recurses into
            // subdirectories. StartNumber is passed by ref through the whole recursion, so every
            // element in one listing gets a unique reference.
            var Result = new Dictionary<ulong, FileSystemElement>();

            // Turns the sector back into a cluster number by the same base used on reads; the fixed
            // root region is taken as cluster 0, whose FAT entry ends the chain at once.
            var ClusterNumber = SectorNumber == RootDirectorySector ? 0 : (uint)((SectorNumber - FirstClusterSector) / SectorsInCluster);
                        
            var ClusterChain = new List<uint>();
            // Uses the same upper bound as GetFATDataRuns; a cluster number past the volume leaves
            // the chain empty, and nothing is read.
            if (ClusterNumber < CountOfClusters + 2)
            {
                ClusterChain.Add(ClusterNumber);
                uint next;
                // The chain stops at an end mark, a missing FAT entry or a cluster it already
                // holds.
                while (FatClusters.TryGetValue(ClusterNumber, out next) && next < 0xFFF8 && !ClusterChain.Contains(next))
                {
                    ClusterChain.Add(next);
                    ClusterNumber = next;
                }

            }
            byte[] bytes;
            var breaks = false;
            var fatEntities = new List<FatEntity>();

            for (var j = 0; j < ClusterChain.Count; j++)
            {
                ClusterNumber = ClusterChain[j];

                // Once an end condition has been hit, no later cluster of this directory is read.
                if (breaks || ProcessedClusters.Contains(ClusterNumber))
                {
                    break;
                }
                ProcessedClusters.Add(ClusterNumber);

                // Cluster 0 is the whole root region, RootDirSectors long.
                SectorNumber = ClusterNumber == 0 ? RootDirectorySector : FirstClusterSector + ClusterNumber * SectorsInCluster;
                // The root region is read in one piece; 32 root sectors of 512 bytes give 16384
                // bytes, or 512 entries.
                bytes = ReadSector(Pointer, (ClusterNumber == 0 ? (long)RootDirSectors : SectorsInCluster) * BytesPerSector, Offset + (long)SectorNumber * BytesPerSector);

                // Начинаем обработку итемов
                for (var i = 0; i < bytes.Length; i += 32) // По записи
                {
                    var CurrentBytes = new byte[32];
                    Buffer.BlockCopy(bytes, i, CurrentBytes, 0, 32);

                    // Dot entries point at this directory and its parent, so following them would
                    // walk back up the tree.
                    if (CurrentBytes[0] == 0x2E) // Элемент начинается с точки, пропускаем.
                        continue;

                    if (CurrentBytes[0] == 0 || Breaks.Contains(CurrentBytes[0])) // Если байт равен 0, значит директория закончилась.
                    {
                        breaks = true;
                        break;
                    }

                    var Attributes = (FileRecovery.Enums.Attributes)CurrentBytes[0x0B];
                    // Bits above the six defined attribute flags mark the entry as non-directory
                    // data, which ends the listing.
                    if (CurrentBytes[0x0B] > 0x3F)
                    {
                        breaks = true;
                        break;
                    }

                    // Long-name parts come before the short entry they belong to, so they are
                    // collected until the first entry that is not a long-name part.
                    var LongNames = new List<PartLongName>();
                    while (Attributes == FileRecovery.Enums.Attributes.ATTR_LONG_NAME)
                    {
                        var LongName = new PartLongName();
                        LongName.bytes = CurrentBytes;
                        LongNames.Add(LongName);

                        var tmp_bytes = new byte[32];

                        i += 32;
                        // Long-name parts can cross a cluster boundary. In that case j and bytes
                        // move on to the next cluster, the same inner loop scans the rest of that
                        // cluster, and the outer loop then skips past it.
                        if (i == bytes.Length)
                        {
                            j++;
                            if (j >= ClusterChain.Count)
                            {
                                breaks = true;
                                break;
                            }

                            ClusterNumber = ClusterChain[j];
                            ProcessedClusters.Add(ClusterNumber);

                            SectorNumber = FirstClusterSector + ClusterNumber * SectorsInCluster;
                            bytes = ReadSector(Pointer, SectorsInCluster * BytesPerSector, Offset + (long)SectorNumber * BytesPerSector);

                            i = 0;
                        }

                        Buffer.BlockCopy(bytes, i, tmp_bytes, 0, 32);
                        Attributes = (FileRecovery.Enums.Attributes)tmp_bytes[0x0B];
                        CurrentBytes = tmp_bytes;
                    }

                    if (breaks)
                        break;


                    FatEntity fatEntity = null;
                    if (LongNames.Count == 0)
                        fatEntity = GetFatEntity(CurrentBytes);
                    else
                    {
                        // On disk the parts are stored last part first, so reversing them puts the
                        // name in reading order.
                        LongNames.Reverse();
                        fatEntity = GetFatEntity(CurrentBytes, LongNames);
                    }
                    // Volume-label entries are dropped from the listing.
                    if (fatEntity.Attribute != FileRecovery.Enums.Attributes.ATTR_VOLUME_ID)
                    {
                        char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
                        // A name with characters that Windows file names cannot hold is taken as
                        // garbage, and it ends the whole directory.
                        if (fatEntity.Name.IndexOfAny(invalidFileNameChars) != -1)
                        {
                            breaks = true;
                            break;
                        }

                        fatEntities.Add(fatEntity);
                    }
                }
            }

            // Collects the first sectors of live subdirectories so that a deleted folder entry
            // pointing at the same cluster can be spotted below.
            var FolderClusters = new List<UInt64>();
            foreach (var fatEntity in fatEntities)
            {
                if (((byte)fatEntity.Attribute & 0x10) != 0 && (fatEntity.IsDeleted == false)) // Папка 
                {
                    uint nCluster = fatEntity.DIR_FstClusLO;

                    // Cluster to sector: FirstDataSector + (n - 2) * SectorsInCluster. Cluster 5
                    // with FirstDataSector 433 and 4 sectors per cluster gives 445, which is the
                    // same as FirstClusterSector 425 + 5 * 4.
                    UInt64 cluster_sectorNumber = FirstDataSector + (uint)(nCluster - 2) * SectorsInCluster;
                    FolderClusters.Add(cluster_sectorNumber);

                }
            }


            // Такие папки могут быть, удаленный контейнер в котором находяться другие файлы и папки.
            foreach (var fatEntity in fatEntities)
            {
                if (((byte)fatEntity.Attribute & 0x10) != 0) // Папка 
                {
                    if (fatEntity.Name != "." && fatEntity.Name != "..")
                    {
                        var item = new FileSystemElement();
                        item.Attribute = fatEntity.Attribute;
                        item.DateCreated = fatEntity.DateCreated;
                        item.DateWrite = fatEntity.DateWrite;
                        item.LastAccess = fatEntity.LastAccess;
                        item.Name = fatEntity.Name;
                        item.IsDeleted = fatEntity.IsDeleted;
                        item.IsFile = false;
                        item.Size = fatEntity.FileSize;

                        // References come from the shared counter, so keys in Result never repeat.
                        item.FileReference = StartNumber++;
                        Result.Add(item.FileReference, item);

                        item.ParentDirectoryID = Parent.FileReference;
                        Parent.FilesInFolder++;

                        // Only FAT16 subdirectories get sectors, runs and a recursive listing; on
                        // other types a folder is listed with no children.
                        if (FATType == FileRecovery.Enums.FileSystemTypes.FAT16)
                        {
                            uint nCluster = fatEntity.DIR_FstClusLO;

                            UInt64 cluster_sectorNumber = FirstDataSector + (uint)(nCluster - 2) * SectorsInCluster;
                            item.FirstFileSector = cluster_sectorNumber;

                            // The listing caps runs at 101 clusters; RecoverFile rebuilds the full
                            // chain before copying.
                            item.DataRuns = GetFATDataRuns(nCluster, 100);
                            
                            // Если папка удаленная и ее кластер встречается в последующих кластерах, значит это свойства, пропускаем.
                            if (!(FolderClusters.Contains(cluster_sectorNumber) && (fatEntity.IsDeleted == true)))
                            {
                                // ProcessedClusters is shared, so a subdirectory reached twice is
                                // read only once; the child entries are merged into this result.
                                var Files = ProcessFATDirectories(cluster_sectorNumber, ref StartNumber, item);
                                foreach (var File in Files)
                                    Result.Add(File.Key, File.Value);

                            }

                        }
                    }
                }
                else // Это файл
                {
                    var item = new FileSystemElement();
                    item.Attribute = fatEntity.Attribute;
                    item.DateCreated = fatEntity.DateCreated;
                    item.DateWrite = fatEntity.DateWrite;
                    item.LastAccess = fatEntity.LastAccess;
                    item.Name = fatEntity.Name;
                    item.IsDeleted = fatEntity.IsDeleted;
                    item.IsFile = true;
                    item.Size = fatEntity.FileSize;

                    uint nCluster = fatEntity.DIR_FstClusLO;

                    UInt64 cluster_sectorNumber = FirstDataSector + (uint)(nCluster - 2) * SectorsInCluster;
                    item.FirstFileSector = cluster_sectorNumber;

                    // Files get the same capped runs as folders; the file's size is taken from the
                    // entry, not from the chain length.
                    item.DataRuns = GetFATDataRuns(nCluster, 100);
                                        
                    item.FileReference = StartNumber++;

                    Result.Add(item.FileReference, item);

                    item.ParentDirectoryID = Parent.FileReference;
                    Parent.FilesInFolder++;
                }
            }
            return Result;
        }

        internal override void Init(byte[] bytes)
        {

        }
        internal override FileRecovery.Enums.FileSystemTypes FileSystemType
        {
            get
            {
                return FileRecovery.Enums.FileSystemTypes.FAT16;
            }
        }

        /// <summary>
        /// Gets the files dictionary.
        /// </summary>
        /// <param name="rootName">Name of the root key.</param>
        /// <returns>The dictionary of processed entities.</returns>
        public override Dictionary<ulong, FileSystemElement> GetFiles(string rootName = "Root")
        {
            // Numbering starts at FileEntryStartNumber, 10000000, which keeps entry references
            // apart from the fixed root IDs 1 and 2.
            UInt64 StartNumber = FileEntryStartNumber;
            RootDirectoryID = FileEntryRoot_Files;
            // Clearing the set lets a repeated call rescan every cluster.
            ProcessedClusters.Clear();
            var result = new Dictionary<ulong, FileSystemElement>();
            lock (result)
            {
                var Root = new FileSystemElement();
                Root.Name = rootName;
                Root.FileReference = FileEntryRoot_Files;
                Root.ParentDirectoryID = 0;
                if (!result.ContainsKey(Root.FileReference))
                {
                    result.Add(Root.FileReference, Root);
                }

                var dirsProcessed = ProcessFATDirectories(RootDirectorySector, ref StartNumber, Root);
                foreach (FileSystemElement FSI in dirsProcessed.Values)
                {
                    // Maps each element's first sector to its reference; when two elements share a
                    // sector, the later one wins.
                    FileSectors[FSI.FirstFileSector] = FSI.FileReference;
                    if (!result.ContainsKey(FSI.FileReference))
                    {
                        result.Add(FSI.FileReference, FSI);
                    }

                    // Cancelling stops copying the remaining entries, but the Lost Files node is
                    // still added.
                    if (isCanceled)
                        break;
                }

                var LostFiles = new FileSystemElement();
                LostFiles.Name = "Lost Files";
                LostFiles.FileReference = FileEntryRoot_LostFiles;
                LostFiles.ParentDirectoryID = 0;
                if (!result.ContainsKey(LostFiles.FileReference))
                {
                    result.Add(LostFiles.FileReference, LostFiles);
                }
            }

            // The result replaces Files and is also returned.
            return Files = result;
        }

        /// <summary>
        /// Восстановление данных из файла
        /// </summary>
        /// <param name="FI"></param>
        /// <param name="Path"></param>
        public override void RecoverFile(FileSystemElement FI, string Path)
        {
            RecoveredProgress = 0;

            // A file with runs is copied cluster by cluster; a file without runs is copied as
            // consecutive sectors from FirstFileSector.
            if (FI.DataRuns.Count > 0)
            {
                // Replaces the runs from the listing, capped at 101 clusters, with the uncapped
                // chain, and does this only once per element.
                if (!FI.IsInitDataRun)
                {
                    FI.DataRuns = GetFATDataRuns(FI.DataRuns[0].StartCluster);
                    FI.IsInitDataRun = true;
                }
                var bc = FI.GetClusterChain();

                var ClusterSize = SectorsInCluster * BytesPerSector;

                // A single-cluster chain for a larger file is extended on the assumption that its
                // clusters follow on. For example, 2048-byte clusters and 5000 bytes give CCount
                // 3, which adds clusters bc[0]+1 to bc[0]+3; writing still stops at Size.
                if (bc.Count == 1 && FI.Size > ClusterSize)
                {
                    var CCount = (int)System.Math.Ceiling((FI.Size / (double)ClusterSize));
                    for (uint j = 1; j < CCount + 1; j++)
                    {
                        bc.Add(bc[0] + j);
                    }
                }
                long Total = 0;

                byte[] bytes;
                using (var bw = new BinaryWriter(File.Create(Path)))
                {
                    foreach (var Cluster in bc)
                    {
                        // Cluster 0 ends the copy.
                        if (Cluster == 0)
                            break;

                        ulong SectorNumber = FirstClusterSector + Cluster * SectorsInCluster;

                        for (var sc = 0; sc < SectorsInCluster; sc++)
                        {
                            int rSize = (int)BytesPerSector;
                            // The last sector is trimmed to the bytes left; for a 5000-byte file,
                            // after 4608 bytes only 392 are written.
                            if (Total + rSize > FI.Size)
                                rSize = (int)(FI.Size - Total);

                            bytes = ReadSector(Pointer, BytesPerSector, Offset + ((long)SectorNumber + sc) * BytesPerSector);
                            bw.Write(bytes, 0, rSize);

                            // Total grows by whole sectors, so after a trimmed sector it passes
                            // Size and the loops end.
                            Total += BytesPerSector;
                            RecoveredProgress += BytesPerSector;

                            if (Total > FI.Size || isCanceled)
                                break;

                        }

                        if (Total > FI.Size || isCanceled)
                            break;

                    }
                    bw.Close();
                }
            }
            else
            {
                using (var bw = new BinaryWriter(File.Create(Path)))
                {
                    long Total = 0;
                    {
                        byte[] bytes;
                        // Reads in blocks of 100 sectors, which is 51200 bytes at 512 bytes per
                        // sector.
                        int rSize = (int)BytesPerSector * 100;
                        {
                            // Holds a sector count, not a cluster count, rounded up so that a last
                            // part sector is read too.
                            var Clusters = (FI.Size + (int)BytesPerSector - 1) / (int)BytesPerSector;
                            for (long i = (long)FI.FirstFileSector; i < (long)FI.FirstFileSector + Clusters; i += 100)
                            {
                                // The last block is cut to the remainder. A 120000-byte file is
                                // read as 51200, 51200 and then 17600 bytes, over 235 sectors.
                                if (Total + rSize > FI.Size)
                                    rSize = (int)(FI.Size - Total);
                                bytes = ReadSector(Pointer, rSize, Offset + i * BytesPerSector);
                                bw.Write(bytes, 0, rSize);
                                Total += rSize;
                                RecoveredProgress += rSize;

                                if (Total > FI.Size || isCanceled)
                                    break;

                            }
                            bw.Close();
                        }
                    }
                }
            }
        }
    }
}
