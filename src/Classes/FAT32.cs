/*
 * Reads a FAT boot sector to work out the volume geometry. It then loads the first FAT copy into a
 * map from each cluster to the next one, walks the directory clusters recursively to build a flat
 * dictionary of file and folder elements, and copies a chosen file's sectors out to disk.
 * ProcessFirstSector must run first: it sets the sector and cluster sizes, the FAT type and the
 * root and cluster-base sectors, then calls ReadFatClusters. GetFiles and RecoverFile depend on
 * those values and on FatClusters. GetFiles clears ProcessedClusters, which the directory
 * recursion shares so that no cluster is read twice, and passes StartNumber by reference so every
 * element gets a distinct number.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using FileRecovery.Enums;

namespace FileRecovery.Classes
{
    /// <summary>
    /// Класс, описывающий структуру файловой системы FAT32
    /// </summary>
    public class FAT32 : FileSystem
    {
      
        /// <summary>
        /// Set by ProcessFirstSector from the cluster count and Unknown until then. FAT16 and FAT32
        /// select different entry widths, end-of-chain limits and root addressing in the methods
        /// below.
        /// </summary>
        public FileSystemTypes FATType { get; set; }
        /// <summary>
        /// Уже обработанные кластеры каталогов
        /// </summary>
        public List<uint> ProcessedClusters = new List<uint>();
        /// <summary>
        /// Starts with an unknown FAT type and empty cluster and sector maps; all geometry stays
        /// zero until ProcessFirstSector runs.
        /// </summary>
        public FAT32()
        { //конструктор
            this.FATType = FileSystemTypes.Unknown;
            this.FatClusters = new Dictionary<uint, uint>();
            this.FileSectors = new Dictionary<ulong, ulong>();
        }

       /// <summary>
       /// Кластеры и FAT - таблицы
       /// </summary>        
        public Dictionary<uint, uint> FatClusters { get; set; }
        /// <summary>
        /// Сектора и начала файлов в этом секторе
        /// </summary>
        private Dictionary<ulong, ulong> FileSectors { get; set; }

        // Описание структуры таблицы разделов FAT32 - https://ru.wikipedia.org/wiki/FAT32

        /// <summary>
        /// Количество элементов в корневом каталоге
        /// </summary>
        public ulong BPB_RootEntCnt { get; set; }
        /// <summary>
        /// 16-bit total sector count read from boot-sector offset 19; when it is zero the 32-bit
        /// count is used instead.
        /// </summary>
        public ulong BPB_TotSec16 { get; set; }
        /// <summary>
        /// общее количество секторов, содержащих данные (32бита)
        /// </summary>
        public ulong BPB_TotSec32 { get; set; }

        /// <summary>
        /// Sectors per FAT copy actually used: the 16-bit field when it is non-zero, otherwise the
        /// 32-bit one.
        /// </summary>
        public ulong FATSz { get; set; }
        /// <summary>
        /// Количество секторов, занимаемое одной таблицей FAT (16 бит)
        /// </summary>
        public ulong BPB_FATSz16 { get; set; }
        /// <summary>
        /// Количество секторов, занимаемое одной таблицей FAT (32 бита)
        /// </summary>
        public ulong BPB_FATSz32 { get; set; }
        /// <summary>
        /// Количество зарезервированных секторов
        /// </summary>
        public ulong BPB_ResvdSecCnt { get; set; }
        /// <summary>
        /// Количество FAT-таблиц
        /// </summary>
        public ulong BPB_NumFATs { get; set; }
        /// <summary>
        /// Количество секторов в корневем каталоге
        /// </summary>
        public ulong RootDirSectors { get; set; }
        /// <summary>
        /// Первый сектор данных FAT32
        /// </summary>
        public ulong FirstDataSector { get; set; }
        /// <summary>
        /// общее количество секторов FAT32
        /// </summary>
        public ulong TotalSects { get; set; }
        /// <summary>
        /// количество секторов, содержащих данные
        /// </summary>
        public ulong DataSec { get; set; }
        /// <summary>
        /// Количество кластеров
        /// </summary>
        public ulong CountOfClusters { get; set; }

        /// <summary>
        /// Первый сектор кластера
        /// </summary>
        public ulong FirstClusterSector { get; set; }

        /// <summary>
        /// Cluster number where the root directory starts, read from offset 44 only on FAT32
        /// volumes.
        /// </summary>
        public uint FAT32_BPB_RootClus { get; set; }

        /// <summary>
        /// Первый сектор корневого каталога FAT32
        /// </summary>
        public ulong RootDirectorySector { get; set; }

       
        /// <summary>
        /// обработка первого сектора
        /// </summary>
        public void ProcessFirstSector(byte[] bytes, long offset)
        {
            //Инциализация параметра                        
            BytesPerSector = BitConverter.ToUInt16(bytes, 11); // 11, 2 байта Количество байт в секторе
            SectorsInCluster = bytes[13]; // 13, 1 байт Количество секторов в кластере           
            BPB_ResvdSecCnt = BitConverter.ToUInt16(bytes, 14); // количество зарезервированных секторов            
            BPB_NumFATs = bytes[16];     //Количество FAT-таблиц         
            BPB_RootEntCnt = BitConverter.ToUInt16(bytes, 17);//Содержит количество элементов в корневом каталоге
            BPB_TotSec16 = BitConverter.ToUInt16(bytes, 19); //Если значение равно 0, читаем байты по смещению 32
            BPB_TotSec32 = BitConverter.ToUInt32(bytes, 32); //общее количество секторов, содержащих данные (32бита)
            // Both FAT-size fields are read before the type is known; on FAT12/16 the 16-bit value
            // is non-zero and wins, on FAT32 it is zero and the 32-bit value is used.
            BPB_FATSz16 = BitConverter.ToUInt16(bytes, 22); //ecли =0 значит это FAT32            
            BPB_FATSz32 = BitConverter.ToUInt32(bytes, 36);

            // Both values are divisors below, for the root-directory sectors and the cluster
            // count, so a zero is rejected before any division happens.
            if (BytesPerSector == 0 || SectorsInCluster == 0)
            {
                throw new InvalidDataException("Некорректный загрузочный сектор: размер сектора или кластера равен нулю");
            }

            #region Параметры FAT
            // With no root entries, as on FAT32, RootDirSectors keeps its previous value, which is
            // zero on a fresh instance. Example: 512 entries of 32 bytes with 512-byte sectors
            // gives (16384 + 511) / 512 = 32 sectors.
            if (BPB_RootEntCnt != 0)
            {
                //количество секторов, в корневом каталоге.
                RootDirSectors = ((BPB_RootEntCnt * 32) + (BytesPerSector - 1)) / BytesPerSector;
            }
            //количество секторов, занимаемое одной таблицей FAT
            FATSz = (BPB_FATSz16 != 0) ? BPB_FATSz16 : BPB_FATSz32;

            //смещение первого блока данных (сектора относительно начал
            FirstDataSector = BPB_ResvdSecCnt + (BPB_NumFATs * FATSz) + RootDirSectors;
            //общее количество секторов FAT32, если =0 используем BPB_TotSec32
            TotalSects = (BPB_TotSec16 != 0) ? BPB_TotSec16 : BPB_TotSec32;
            // Guards the unsigned subtraction for DataSectors below, which would wrap around to a
            // huge value if the reserved, FAT and root areas exceeded the volume.
            if (FirstDataSector > TotalSects)
            {
                throw new InvalidDataException("Некорректный загрузочный сектор: служебная область превышает размер тома");
            }
            //Кластер 0: Резервный сектор, в который ОС должна поместить в 0-й байт число в диапазоне от 0xF8 до 0xFF.
            //Кластер 1: (начиная с FAT12) В этом кластере младшие 2 байта устанавливаются в «грязный» или «чистый».
            //High Bit (0x08000000) is to check if system has property shut down (if bit is set - the disk was not unmounted properly)
            //second bit (0x04000000) to check if hard drive had found a bad cluster error (and bit is set - not found bad clusters)
            //остальные биты (кластера 1) не используются и в FAT16 должны равнятся «1», а в FAT12 и FAT32 они «отражают количество свободных кластеров».
            //Кластены начинаются с 2, все елементы, с адресом ниже 2 - резервированы.
            ulong DataSectors = TotalSects - (BPB_ResvdSecCnt + (BPB_NumFATs * FATSz) + RootDirSectors);
            // Integer division drops a trailing partial cluster. Example: 1,000,000 data sectors
            // at 8 sectors per cluster gives 125,000 clusters, which is at least 65525 and so
            // selects FAT32.
            CountOfClusters = DataSectors / SectorsInCluster;
            

            //кластеров < 4085  - FAT12, кластеров < 65525 — FAT16,  кластеров >= 65525 — FAT32.
            if (CountOfClusters < 4085)
            {
                //FAT12
                this.FATType = FileSystemTypes.FAT12;
            }
            else if (CountOfClusters < 65525)
            {
                //FAT16
                this.FATType = FileSystemTypes.FAT16;

                // Корневой каталог следует за FAT, а кластер n начинается
                // с FirstDataSector + (n - 2) * SectorsInCluster, после корневого каталога.
                RootDirectorySector = BPB_ResvdSecCnt + (BPB_NumFATs * FATSz);
                // Cluster numbering starts at 2, so subtracting two clusters lets any cluster n be
                // addressed as FirstClusterSector + n * SectorsInCluster. Example: FirstDataSector
                // 500 and 4 sectors per cluster give a base of 492, so cluster 2 starts at sector
                // 500.
                FirstClusterSector = FirstDataSector - 2UL * SectorsInCluster;
            }
            else
            {
                //FAT32
                FATType = FileSystemTypes.FAT32;
                // Читаем FAT32 Extended BIOS Parameter Block                        
                FATSz = BitConverter.ToUInt32(bytes, 36);
                // FAT32 has no fixed root area; the root directory is an ordinary cluster chain
                // starting at this cluster.
                FAT32_BPB_RootClus = BitConverter.ToUInt32(bytes, 44);
                // RootDirSectors is zero on FAT32, so this is the first sector after the FAT
                // copies.
                RootDirectorySector = BPB_ResvdSecCnt + (BPB_NumFATs * FATSz);
                // Picks the base so that the root cluster maps exactly onto RootDirectorySector.
                // Example: 32 reserved sectors, 2 FATs of 1000 sectors, root cluster 2 and 8
                // sectors per cluster give root sector 2032 and base 2016, so cluster 5 starts at
                // sector 2056.
                FirstClusterSector = RootDirectorySector - FAT32_BPB_RootClus * SectorsInCluster;
            }
            #endregion

            // Must come last, because reading the FAT needs FATType, FATSz and CountOfClusters
            // computed above.
            ReadFatClusters(offset);
        }
        /// <summary>
        /// Считывает FAT таблицу
        /// </summary>
        public void ReadFatClusters(long offset)
        {
            byte[] sector;
            uint ClusterIndex = 0;
            UInt32 FatCluster32 = 0;
            UInt16 FatTmp16 = 0;
            
            // Reads the first FAT copy sector by sector, right after the reserved sectors and
            // relative to the instance Offset. It stops after FATSz sectors or once
            // CountOfClusters + 2 entries exist, entries 0 and 1 being reserved. The check runs
            // once per sector, so the last sector read can add entries beyond that count.
            for (long index = 0; index < (long)FATSz && ClusterIndex < CountOfClusters + 2; index++)
            {
                sector = FileSystem.ReadSector(this.Pointer, BytesPerSector, Offset + ((long)BPB_ResvdSecCnt + index) * BytesPerSector);                
                if (this.FATType == FileSystemTypes.FAT16)
                {
                    // FAT16 entries are 2 bytes wide, so a 512-byte sector yields 256 consecutive
                    // entries keyed by cluster index.
                    for (int byteIndex = 0; byteIndex < BytesPerSector; byteIndex += 2)
                    {
                        FatTmp16 = BitConverter.ToUInt16(sector, byteIndex);
                        this.FatClusters[ClusterIndex] = FatTmp16;
                        ClusterIndex++;
                    }
                }
                // For FAT12 neither branch runs, so the sectors are read but FatClusters stays
                // empty.
                if (this.FATType == FileSystemTypes.FAT32)
                {
                    for (int byteIndex = 0; byteIndex < BytesPerSector; byteIndex += 4)
                    {
                        FatCluster32 = BitConverter.ToUInt32(sector, byteIndex);

                        //выравнивание ... магия какая-то
                        FatCluster32 = (FatCluster32 << 4);
                        FatCluster32 = (FatCluster32 >> 4);
                        // Assigns through the indexer rather than Add, so calling this again
                        // overwrites the earlier values instead of throwing.
                        this.FatClusters[ClusterIndex] = FatCluster32;
                        ClusterIndex++;
                    }
                }
            }
        }
        /// <summary>
        /// Считываем кластера из FAT - таблицы и формируем из них секторы, для raw recovery по сигнатурам
        /// </summary>
        public List<DataRun> GetFATDataRuns(uint StartCluster)
        {
            // uint.MaxValue removes the length cap, so the walk follows the whole chain until an
            // end marker, a loop or a missing entry.
            return GetFATDataRuns(StartCluster, uint.MaxValue);
        }
        /// <summary>
        /// Считываем цепочку кластеров из FAT - таблицы и формируем из нее DataRun
        /// </summary>
        /// <param name="StartCluster"></param>
        /// <param name="max">максимальное количество кластеров </param>
        public List<DataRun> GetFATDataRuns(uint StartCluster, uint max)
        {
            List<DataRun> result = new List<DataRun>();
            List<uint> Clusters = new List<uint>();
            
            // A start cluster beyond the volume's cluster range yields an empty list.
            if (StartCluster < CountOfClusters + 2)
            {
                Clusters.Add(StartCluster);                
                if (FATType == FileSystemTypes.FAT32)
                {                    
                    // A next value of 2 or less, or one at or above the FAT32 end-of-chain range
                    // starting at 0x0FFFFFF8, ends the chain.
                    while (FatClusters[StartCluster] > 2 && FatClusters[StartCluster] < 0x0FFFFFF8)
                    {
                        // Stops on a next cluster that is missing from the map or already in the
                        // chain, so a looping FAT cannot make the walk run forever.
                        if (!FatClusters.ContainsKey(FatClusters[StartCluster]) || Clusters.Contains(FatClusters[StartCluster]))
                        {
                            break;
                        }
                        Clusters.Add(FatClusters[StartCluster]);
                        StartCluster = FatClusters[StartCluster];
                        // The check comes after the Add, so up to max + 1 clusters are collected;
                        // a call with max 100 can return 101 clusters.
                        if (Clusters.Count > max)
                        {
                            break;
                        }
                    }
                }
                // The FAT16 walk uses the 0xFFF8 end range, checks only for repeated clusters and
                // applies no max cap.
                if (FATType == FileSystemTypes.FAT16)
                {
                    while (FatClusters[StartCluster] > 2 && FatClusters[StartCluster] < 0xFFF8)
                    {
                        if (Clusters.Contains(FatClusters[StartCluster]))
                        {
                            break;
                        }
                        Clusters.Add(FatClusters[StartCluster]);
                        StartCluster = FatClusters[StartCluster];
                    }
                }
                // Collapses the cluster list into runs of consecutive numbers. Example: the chain
                // 5, 6, 7, 10, 11 yields runs (5, length 3) and (10, length 2); a single cluster
                // yields one run of length 1.
                DataRun Item = new DataRun();
                Item.StartCluster = Clusters[0];
                Item.Length = 1;
                for (int index = 1; index < Clusters.Count; index++)
                {
                    //если дальше следует кластер, отличный от предыдущего
                    if (Item.StartCluster + Item.Length != Clusters[index])
                    {
                        // Adds a copy of the finished run, so Item can be replaced for the next
                        // one.
                        result.Add(new DataRun() { Length = Item.Length, StartCluster = Item.StartCluster });
                        Item = new DataRun();
                        Item.StartCluster = Clusters[index];
                        Item.Length = 1;
                    }
                    else
                    {
                        Item.Length += 1;
                    }
                }
                // The last open run is only added here, after the loop ends.
                result.Add(Item);
            }
            return result;
        }
        /// <summary>
        /// Заполнение структуры FatEntity
        /// </summary>
        public FatEntity GetFatEntity(byte[] bytes)
        {
            // Decodes one 32-byte short directory entry using the FAT layout: name 0–10, attribute
            // 11, creation time and date 14 and 16, access date 18, high cluster word 20, write
            // time and date 22 and 24, low cluster word 26, size 28.
            FatEntity Result = new FatEntity();
            #region ФОРМИРОВАНИЕ ИМЕНИ
            //Имя объекта в виде строки из ASCII символов
            Encoding ASCII = Encoding.ASCII;
            // The name field is 8 name bytes plus 3 extension bytes, padded with spaces; non-ASCII
            // bytes such as 0xE5 decode as '?'.
            string NameString = ASCII.GetString(bytes, 0, 11);
            Result.Name = NameString.Trim();
            #endregion
            //получено из таблицы http://forensicswiki.org/wiki/FAT - Byte 11
            //https://ru.wikipedia.org/wiki/Файловая_система_FAT
            Result.Attribute = (Attributes)bytes[11];
            //если не папка то выделяем расширение для файла

            if ((byte)(Result.Attribute & Attributes.ATTR_DIRECTORY) == 0)
            {
                // A dot is inserted only when the extension part is not blank. Example: "README
                // TXT" becomes "README.TXT", while "MAKEFILE   " stays "MAKEFILE".
                if (NameString.Substring(8).Trim().Length > 0)
                {
                    Result.Name = NameString.Substring(0, 8).Trim() + "." + NameString.Substring(8, 3).Trim();
                }
            }


            Result.DIR_FstClusLO = BitConverter.ToUInt16(bytes, 26);
            // Callers join the two words as (HI << 16) + LO to get the first cluster.
            Result.DIR_FstClusHI = BitConverter.ToUInt16(bytes, 20);

            Result.DateCreated = FatEntity.GetDateTime(BitConverter.ToUInt16(bytes, 16), BitConverter.ToUInt16(bytes, 14));

            // Access entries carry only a date, so a time of 0 is passed.
            Result.LastAccess = FatEntity.GetDateTime(BitConverter.ToUInt16(bytes, 18), 0);

            Result.DateWrite = FatEntity.GetDateTime(BitConverter.ToUInt16(bytes, 24), BitConverter.ToUInt16(bytes, 22));
            Result.FileSize = BitConverter.ToUInt32(bytes, 28);
            if (bytes[0] == 0xE5)
            {

                //Первый байт записи удаленного элемента заменяется символом ASCII E5 h. 
                Result.IsDeleted = true;
                // The marker byte decoded as '?', so dropping the first character and prefixing
                // "_" gives names such as "_EADME.TXT".
                Result.Name = "_" + Result.Name.Substring(1);
            }


            return Result;
        }
        /// <summary>
        /// Вытаскиваем имя из Entry-элементов
        /// </summary>
        public FatEntity GetFatEntity(byte[] bytes, List<PartLongName> Names)
        {
            // Builds the name from long-name entries, which must arrive in reading order because
            // the caller reverses the on-disk order. Every other field comes from the short entry
            // that follows them, as in the other overload, but without the 8.3 extension handling.
            FatEntity Result = new FatEntity();

            string Name = string.Empty;
            foreach (var item in Names)
            {

                Encoding Uni = Encoding.Unicode;
                //Так как в буфере UTF-16 - можно вставлять фрагменты
                Name += Uni.GetString(item.bytes, 1, 10);
                Name += Uni.GetString(item.bytes, 14, 12);
                Name += Uni.GetString(item.bytes, 28, 4);
            }
            // A long name shorter than its slots ends with a NUL followed by padding, so
            // everything from the first NUL onwards is dropped.
            if (Name.IndexOf('\0') != -1)
            {
                Name = Name.Substring(0, Name.IndexOf('\0')).Trim();
            }
            Result.Name = Name.Trim();

            //Байт 11 байт (00х08) 11	1 байт Байт атрибутов (см. ниже): 0x01  файл «Только для чтения» (англ. Read Only),  0x08 Имени диска.  0x20 Архивный
            Result.Attribute = (Attributes)bytes[11];

            Result.DIR_FstClusLO = BitConverter.ToUInt16(bytes, 26);
            Result.DIR_FstClusHI = BitConverter.ToUInt16(bytes, 20);

            Result.DateCreated = FatEntity.GetDateTime(BitConverter.ToUInt16(bytes, 16), BitConverter.ToUInt16(bytes, 14));

            Result.LastAccess = FatEntity.GetDateTime(BitConverter.ToUInt16(bytes, 18), 0);

            Result.DateWrite = FatEntity.GetDateTime(BitConverter.ToUInt16(bytes, 24), BitConverter.ToUInt16(bytes, 22));
            Result.FileSize = BitConverter.ToUInt32(bytes, 28);

            if (bytes[0] == 0xE5)
            {

                //Первый байт записи удаленного элемента заменяется символом ASCII E5 h. 
                Result.IsDeleted = true;
                // The long name is changed only when its first character has code 0xE5; otherwise
                // a deleted entry keeps its long name as decoded.
                if (Result.Name[0] == 0xE5)
                {
                    Result.Name = "_" + Result.Name.Substring(1);
                }
            }


            return Result;

        }


        #region Элементы FileSystem

        /// <summary>
        /// Static, so shared by all instances. A directory entry whose first byte is one of these
        /// values ends the scan of the current directory, in the same way as the 0x00 end marker.
        /// </summary>
        public static List<int> Breaks = new List<int>() { 0x00, 0x22, 0x2A, 0x2B, 0x2C, 0x2F, 0x3A, 0x3B, 0x3C, 0x3D, 0x3E, 0x3F, 0x5B, 0x5C, 0x5D, 0x7c };


        /// <summary>
        /// Метод рекурсивно заполняет content файлами и директориями
        /// </summary>
        private Dictionary<ulong, FileSystemElement> ProcessFATDirectories(ulong SectorNumber, ref ulong StartNumber, FileSystemElement Parent)
        {
            
            // Reads the directory that starts at SectorNumber and returns its elements, plus
            // recursively those of all its subdirectories, in one flat dictionary keyed by
            // FileReference. Each element gets the next StartNumber and the parent's reference,
            // and Parent.FilesInFolder counts it.
            try
            {
                Dictionary<ulong, FileSystemElement> Result = new Dictionary<ulong, FileSystemElement>();
                //на FAT16 корневая область считается кластером 0
                uint Cluster = FATType == FileSystemTypes.FAT16 && SectorNumber == RootDirectorySector ? 0 : (uint)((SectorNumber - FirstClusterSector) / (ulong)SectorsInCluster);

                // The sector is mapped back to a cluster by inverting FirstClusterSector + n *
                // SectorsInCluster; with base 2016 and 8 sectors per cluster, sector 2056 gives
                // cluster 5. The FAT16 fixed root area is treated as cluster 0.
                List<uint> Clusters = new List<uint>();
                if (Cluster < CountOfClusters + 2)
                {
                    //Считываем цепочку кластеров
                    Clusters.Add(Cluster);                    
                    // Same chain walk as in GetFATDataRuns, with the end-of-chain limit chosen by
                    // FAT type and no length cap.
                    while (FatClusters[Cluster] > 2 && FatClusters[Cluster] < (FATType == FileSystemTypes.FAT16 ? 0xFFF8u : 0x0FFFFFF8u))
                    {
                        if (!FatClusters.ContainsKey(FatClusters[Cluster]) || Clusters.Contains(FatClusters[Cluster]))
                        {
                            break;
                        }
                        Clusters.Add(FatClusters[Cluster]);
                        Cluster = FatClusters[Cluster];
                    }
                }
                // Set once an end-of-directory condition is met; it stops both the entry loop and
                // the remaining clusters.
                bool Break = false;
                List<FatEntity> FatEntities = new List<FatEntity>();
                for (int clsIndex = 0; clsIndex < Clusters.Count; clsIndex++)
                {
                    uint CurrCluster = Clusters[clsIndex];
                    if (Break)
                        break;
                    // ProcessedClusters is shared by the whole recursion and cleared only in
                    // GetFiles. A cluster that was already read, for example through a deleted
                    // directory pointing at live data, therefore ends this directory instead of
                    // being listed twice.
                    if (ProcessedClusters.Contains(CurrCluster))
                        break;
                    ProcessedClusters.Add(CurrCluster);
                    bool RootArea = FATType == FileSystemTypes.FAT16 && CurrCluster == 0;
                    // The FAT16 root area is read as RootDirSectors sectors from
                    // RootDirectorySector; any other cluster is read as one whole cluster.
                    ulong FirstSectorOfCluster = RootArea ? RootDirectorySector : FirstClusterSector + (ulong)CurrCluster * (ulong)SectorsInCluster;
                    byte[] clusterBytes = FileSystem.ReadSector(this.Pointer, (long)(RootArea ? RootDirSectors : SectorsInCluster) * BytesPerSector, this.Offset + (long)FirstSectorOfCluster * BytesPerSector);
                    //каждый по 32 байта                                        
                    for (int sectorData = 0; sectorData < clusterBytes.Length; sectorData += 32)
                    {
                        FatEntity NewItem = null;
                        // An exception while decoding an entry, including stepping past the last
                        // cluster of the chain, skips only that entry.
                        try
                        {
                            #region Обработка элемента в секторе

                            byte[] bytes = new byte[32];
                            Buffer.BlockCopy(clusterBytes, sectorData, bytes, 0, 32);
                            // Entries that start with '.' are the current and parent links and are
                            // not listed.
                            if (bytes[0] == 0x2E) //.
                            {
                                continue;
                            }

                            // A first byte of 0x00 marks the end of the directory's used entries.
                            if (bytes[0] == 0x0)
                            {
                                Break = true;
                                break;
                            }
                            if (Breaks.Contains(bytes[0]))
                            {
                                Break = true;
                                break;
                            }                            
                            Attributes attribute = (Attributes)bytes[11];
                            //значения атрибутов выше 0x3F недопустимы
                            if (bytes[11] > 0x3F)
                            {
                                Break = true;
                                break;
                            }
                            
                            //Присутствует часть длинного имени
                            List<PartLongName> LongName = new List<PartLongName>(); //часть индексов
                            // Long-name entries come before their short entry. They are collected
                            // until an entry with another attribute appears, and that entry is the
                            // short one decoded below.
                            while (attribute == Attributes.ATTR_LONG_NAME)
                            {
                                PartLongName FPart = new PartLongName();
                                FPart.bytes = bytes;
                                LongName.Add(FPart);

                                byte[] bytesForward = new byte[32];
                                sectorData += 32;
                                // When a long name crosses the end of a cluster, the next cluster
                                // of the chain is read, marked processed and scanned from offset
                                // 0. The outer loops then carry on inside that cluster, and
                                // because clsIndex has moved it is not read again.
                                if (sectorData == clusterBytes.Length)
                                {
                                    clsIndex++;
                                    CurrCluster = Clusters[clsIndex];
                                    ProcessedClusters.Add(CurrCluster);
                                    FirstSectorOfCluster = FirstClusterSector + CurrCluster * (ulong)SectorsInCluster;
                                    clusterBytes = FileSystem.ReadSector(this.Pointer, (long)SectorsInCluster * BytesPerSector, this.Offset + (long)FirstSectorOfCluster * BytesPerSector);
                                    sectorData = 0;
                                }
                                Buffer.BlockCopy(clusterBytes, sectorData, bytesForward, 0, 32);
                                attribute = (Attributes)bytesForward[11];
                                bytes = bytesForward;
                            }

                            if (LongName.Count == 0)
                            {
                                //продолжаем читать обычную структуру - в sectorData осталась информация от последнего элемента - пустой и без атрибута.
                                NewItem = GetFatEntity(bytes);
                            }
                            else
                            {
                                // On disk the last part of a long name comes first, so the list is
                                // reversed into reading order.
                                LongName.Reverse();
                                NewItem = GetFatEntity(bytes, LongName);
                            }
                            // Only entries whose attribute equals the volume-label value exactly
                            // are skipped.
                            if (NewItem.Attribute == Attributes.ATTR_VOLUME_ID)
                            {
                                continue;
                            }
                            
                            // A decoded name containing characters that are not allowed in file
                            // names ends the directory scan.
                            if (NewItem.Name.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
                            {
                                Break = true;
                                break;
                            }
                            #endregion
                        }
                        catch
                        {
                            continue;
                        }
                        FatEntities.Add(NewItem);
                    }
                }



                // Holds the first sectors of live subdirectories; a deleted directory entry
                // pointing at one of them is not descended into.
                List<ulong> FLFilesSectors = new List<ulong>();
                //получаем адреса кластеров, для исключения из чтения удаленных директорий. Такая директорий просто содержит ссылку на свой индекс.
                foreach (var item in FatEntities)
                {
                    if (((byte)item.Attribute & (byte)Attributes.ATTR_DIRECTORY) != 0 && (!item.IsDeleted))
                    {
                        // Example: a high word of 0x0001 and a low word of 0x0002 give cluster
                        // 0x00010002.
                        uint DIR_FstClus = ((uint)item.DIR_FstClusHI << 16) + item.DIR_FstClusLO;
                        ulong FirstFileSector = FirstClusterSector + (ulong)DIR_FstClus * (ulong)SectorsInCluster;
                        FLFilesSectors.Add(FirstFileSector);
                    }
                }

                foreach (var item in FatEntities)
                {
                    try
                    {

                        #region Создание служебного объекта

                        if (((byte)item.Attribute & (byte)Attributes.ATTR_DIRECTORY) != 0)
                        {
                            if (item.Name == "." || item.Name == "..")
                            {
                                continue;
                            }
                            FileSystemElement FI = new FileSystemElement();

                            FI.Attribute = item.Attribute;
                            FI.DateCreated = item.DateCreated;
                            FI.DateWrite = item.DateWrite;
                            FI.LastAccess = item.LastAccess;
                            FI.Name = item.Name;
                            FI.IsDeleted = (item.IsDeleted);
                            FI.IsFile = false;
                            FI.Size = item.FileSize;
                            // StartNumber is shared by reference with the recursive calls, so
                            // numbers stay unique across the whole tree; a directory takes its
                            // number before its contents are numbered.
                            FI.FileReference = StartNumber++;
                            Result.Add(FI.FileReference, FI);
                            FI.ParentDirectoryID = Parent.FileReference;
                            Parent.FilesInFolder++;
                            if (FATType == FileSystemTypes.FAT32)
                            {
                                //Считываем основную информацию
                                uint DIR_FstClusHI = (uint)item.DIR_FstClusHI << 16;
                                uint DIR_FstClus = (DIR_FstClusHI + item.DIR_FstClusLO);

                                ulong FirstFileSector = FirstClusterSector + (ulong)DIR_FstClus * (ulong)SectorsInCluster;

                                FI.FirstFileSector = FirstFileSector;
                                // Maps at most 101 clusters here; RecoverFile walks the full chain
                                // later.
                                FI.DataRuns = GetFATDataRuns(DIR_FstClus, 100);
                                if (FLFilesSectors.Contains(FirstFileSector) && item.IsDeleted)
                                {
                                    //здесь запись фантом, начало файла совпало начало директорий
                                }
                                else
                                {
                                    // Descends into the subdirectory with FI as its parent and
                                    // merges its elements into this result.
                                    Dictionary<ulong, FileSystemElement> Files = ProcessFATDirectories(FirstFileSector, ref StartNumber, FI);
                                    foreach (var file in Files)
                                    {
                                        Result.Add(file.Key, file.Value);
                                    }
                                }
                            }
                            else
                            {

                                // FAT16 directories are located by the low cluster word only and
                                // get no data runs.
                                Dictionary<ulong, FileSystemElement> Files = ProcessFATDirectories(FirstClusterSector + (ulong)(item.DIR_FstClusLO * SectorsInCluster), ref StartNumber, FI);
                                foreach (var file in Files)
                                {
                                    Result.Add(file.Key, file.Value);
                                }
                            }


                        }
                        else
                        {
                            FileSystemElement FI = new FileSystemElement();
                            FI.Attribute = item.Attribute;
                            FI.DateCreated = item.DateCreated;
                            FI.DateWrite = item.DateWrite;
                            FI.LastAccess = item.LastAccess;
                            FI.Name = item.Name;
                            FI.IsDeleted = (item.IsDeleted);
                            FI.IsFile = true;
                            FI.Size = item.FileSize;


                            uint DIR_FstClusHI = (uint)item.DIR_FstClusHI << 16;
                            uint DIR_FstClus = (DIR_FstClusHI + item.DIR_FstClusLO);
                            ulong FirstFileSector = FirstClusterSector + (ulong)DIR_FstClus * (ulong)SectorsInCluster;
                            FI.FirstFileSector = FirstFileSector;
                            // Uses the same capped chain as for directories; IsInitDataRun stays
                            // false, so RecoverFile extends the chain when needed.
                            FI.DataRuns = GetFATDataRuns(DIR_FstClus, 100);

                            FI.FileReference = StartNumber++;
                            Result.Add(FI.FileReference, FI);
                            FI.ParentDirectoryID = Parent.FileReference;
                            Parent.FilesInFolder++;
                        }
                        #endregion

                    }
                    catch (Exception ex)
                    {

                        // A failure on one element is swallowed, so the other elements are still
                        // returned.
                        ex.ToString();
                    }
                }
                return Result;


            }
            catch (Exception ex)
            {                
                ex.ToString();
                // Any other failure gives an empty result for this directory, so its parent lists
                // no children for it.
                return new Dictionary<ulong, FileSystemElement>();

            }
        }

        internal override void Init(byte[] bytes)
        {
            //не используется

        }
        /// <summary>
        /// Returns FAT32 whatever the value of FATType, which is where FAT16 is told apart.
        /// </summary>
        internal override FileSystemTypes FileSystemType
        {
            get { return FileSystemTypes.FAT32; }
        }

       
        public override Dictionary<ulong, FileSystemElement> GetFiles(string rootName = "Root")
        {
            // Numbering starts from the base class's FileEntryStartNumber; the root and the
            // lost-files entries use their own fixed references.
            ulong StartNumber = FileEntryStartNumber; 
            RootDirectoryID = FileEntryRoot_Files;  
            // Clearing this lets a repeated listing read every directory cluster again.
            ProcessedClusters.Clear();
            Dictionary<ulong, FileSystemElement> Result = new Dictionary<ulong, FileSystemElement>();
            lock (Result)
            {
                FileSystemElement Root = new FileSystemElement();
                Root.Name = rootName;
                Root.FileReference = FileEntryRoot_Files;
                Root.ParentDirectoryID = 0;

                if (!Result.ContainsKey(Root.FileReference))
                {
                    Result.Add(Root.FileReference, Root);
                }

                // Starts at RootDirectorySector, which ProcessFATDirectories maps to cluster 0 on
                // FAT16 and to the root cluster on FAT32.
                Dictionary<ulong, FileSystemElement> RootFiles = this.ProcessFATDirectories(RootDirectorySector, ref StartNumber, Root);
                foreach (FileSystemElement item in RootFiles.Values)
                {
                    // Records which element starts at each first sector; a later element with the
                    // same sector overwrites an earlier one.
                    FileSectors[item.FirstFileSector] = item.FileReference;
                    if (!Result.ContainsKey(item.FileReference))
                    {
                        Result.Add(item.FileReference, item);
                    }

                    // Cancelling stops only the copying of elements, because the directory walk
                    // above has already finished.
                    if (isCanceled)
                    {
                        break;
                    }
                }
                // The "Lost Files" folder entry is added even when the listing was cancelled.
                FileSystemElement LostFiles = new FileSystemElement();
                LostFiles.Name = "Lost Files";
                LostFiles.FileReference = FileEntryRoot_LostFiles;
                LostFiles.ParentDirectoryID = 0;

                if (!Result.ContainsKey(LostFiles.FileReference))
                {
                    Result.Add(LostFiles.FileReference, LostFiles);
                }
            }
            // The result is also stored in the base class's Files.
            return Files = Result;
        }
        public override void RecoverFile(FileSystemElement FI, string Path)
        {
            // Writes FI's content to Path. Elements with data runs are read cluster by cluster,
            // and elements without runs are read as a contiguous range of sectors starting at
            // FirstFileSector.
            this.RecoveredProgress = 0;
            //Для корректного чтения удаленного файла - нужно получить DataRuns по первому кластеру.
            if (FI.DataRuns.Count > 0)
            {
                // The runs built during listing were capped. The first time a file is recovered
                // its full chain is walked again from its first cluster, and the flag stops this
                // from being repeated.
                if (!FI.IsInitDataRun)
                {
                    FI.DataRuns = GetFATDataRuns(FI.DataRuns[0].StartCluster);
                    FI.IsInitDataRun = true;
                }

                List<uint> Clusters = FI.GetClusterChain();
                int ClusterSize = (int)(SectorsInCluster * BytesPerSector); //для хвоста
                // When the FAT gives only one cluster but the size needs more, the following
                // clusters are taken to be contiguous. Example: size 10000 with 4096-byte clusters
                // gives 3, so clusters start+1 to start+3 are added.
                if (Clusters.Count == 1 && FI.Size > ClusterSize)
                {
                    int NumberClusters = (int)Math.Ceiling((double)FI.Size / ClusterSize);
                    for (uint i = 1; i < NumberClusters + 1; i++)
                    {
                        Clusters.Add(Clusters[0] + i);
                    }
                }
                using (BinaryWriter bw = new BinaryWriter(File.Create(Path)))
                {
                    long bytesWrited = 0;

                    foreach (uint Cluster in Clusters)
                    {

                        // Cluster 0 is not a data cluster, so it ends the copy.
                        if (Cluster == 0)
                        {
                            break;
                        }

                        ulong FirstSectorOfCluster = FirstClusterSector + (ulong)Cluster * (ulong)SectorsInCluster;
                        for (int i = 0; i < SectorsInCluster; i++)
                        {
                            var toRead = (int)BytesPerSector;
                            // The last sector is cut short so that exactly FI.Size bytes are
                            // written.
                            if (bytesWrited + toRead > FI.Size)
                                toRead = (int)(FI.Size - bytesWrited);
                            byte[] datawrite = FileSystem.ReadSector(this.Pointer, (long)BytesPerSector, this.Offset + ((long)FirstSectorOfCluster + i) * (long)BytesPerSector);
                            bw.Write(datawrite, 0, toRead);
                            // The counter grows by a full sector even when fewer bytes were
                            // written, so it passes FI.Size after the last piece and both loops
                            // end. Example: size 1000 with 512-byte sectors writes 512 and then
                            // 488 bytes, and the counter reaches 1024, which is above 1000.
                            bytesWrited += BytesPerSector;
                            this.RecoveredProgress += BytesPerSector;
                            if (bytesWrited > FI.Size || isCanceled)
                            {
                                break;
                            }
                        }
                        if (bytesWrited > FI.Size || isCanceled)
                        {
                            break;
                        }
                    }
                    bw.Close();
                }
            }
            else
            {
                using (BinaryWriter bw = new BinaryWriter(File.Create(Path)))
                {
                    long bytesWritten = 0;
                    byte[] datawrite;

                    // Reads up to 100 sectors per call.
                    int readed = (int)this.BytesPerSector * 100;
                    // i is the sector count rounded up. Example: size 1000 with 512-byte sectors
                    // gives 2 sectors, so a single pass reads min(51200, 1000) = 1000 bytes.
                    for (long i = (FI.Size + (int)this.BytesPerSector - 1) / (int)this.BytesPerSector, j = (long)FI.FirstFileSector; j < (long)FI.FirstFileSector + i; j += 100)
                    {
                        if (bytesWritten + readed > FI.Size)
                            readed = (int)(FI.Size - bytesWritten);
                        datawrite = FileSystem.ReadSector(this.Pointer, readed, this.Offset + j * (long)BytesPerSector);
                        bw.Write(datawrite, 0, readed);
                        bytesWritten += readed;
                        this.RecoveredProgress += readed;
                        if (bytesWritten > FI.Size || isCanceled)
                        {
                            break;
                        }
                    }
                    bw.Close();
                }
            }
        }
        #endregion  
    }
}
