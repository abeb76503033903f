/*
 * Reads an NTFS volume's Master File Table to list its files, deleted ones included, and copies a
 * chosen file's bytes out to a new file. Init parses the boot sector into the geometry fields that
 * GetFiles and RecoverFile both compute with, so it has to run before them. GetFiles reads the
 * $MFT's own record to learn where the table lies, reads the table in chunks, and queues each
 * chunk to the thread pool. There, DoWork parses every 1024-byte record through FileRecordInfo_Get
 * and adds it to the shared Files dictionary under the Sync lock. Once every chunk flags itself
 * done in ThreadsSync, GetFiles adds synthetic top-level folders, invents folders for parents it
 * never found, and builds the sector-to-reference map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CommonLibrary;
using System.IO;
using System.Threading;

namespace FileRecovery.Classes
{
    /// <summary>
    /// The counters below are raised from worker threads under Sync and are not reset by GetFiles,
    /// so they accumulate across calls.
    /// </summary>
    public class NTFS : FileSystem
    {

        /// <summary>
        /// Maps an entry's FirstFileSector to its file reference. It is filled at the end of
        /// GetFiles, where a later entry with the same sector overwrites an earlier one.
        /// </summary>
        public Dictionary<ulong, ulong> FileSectors { get; set; }
        /// <summary>
        /// internal synchronization property 
        /// </summary>
        /// <value>The threads sync.</value>
        private Dictionary<UInt32, bool> ThreadsSync { get; set; }

        /// <summary>
        /// Work item for one chunk of MFT bytes. StartNumber is the MFT record number of the first
        /// 1024-byte record in Bytes, and DoWork advances it as it walks. StartSector is the
        /// chunk's first sector, counted from Offset, and is used to locate resident data.
        /// </summary>
        public class ThreadInfo
        {
            public byte[] Bytes { get; set; }
            public UInt32 StartNumber { get; set; }
            public UInt64 StartSector { get; set; }
        }
      
        /// <summary>
        /// FileRecordInfo_Get raises RecordsFound for every record with a FILE signature. The
        /// header flags word then raises one of DeletedFolders, FoldersCount, DeletedFiles or
        /// FilesCount, and any flags value outside 0 to 3 also counts as a file.
        /// </summary>
        public UInt32 DeletedFolders {get;set;}
        public UInt32 RecordsFound { get; set; }
        public UInt32 FoldersCount { get; set; }
        public uint DeletedFiles { get; set; }
        public uint FilesCount { get; set; }
        /// <summary>
        /// Boot-sector geometry set by Init; MFTLogicalCluster is the cluster from which GetFiles
        /// reads the first MFT record.
        /// </summary>
        public uint ReservedSectors { get; set; }
        public uint SectorsPerTrack { get; set; }
        public uint NumberOfHeads { get; set; }
        public uint HiddenSectors { get; set; }
        public ulong MFTLogicalCluster { get; set; }
        public ulong MFTLogicalClusterMirr { get; set; }
        public uint ClustersPerSegment { get; set; }
        public uint ClustersPerBlock { get; set; }

        /// <summary>
        /// Files record reading thread.
        /// </summary>
        /// <param name="o">Thread parameters</param>
        private void DoWork(object o)
        {
            // Runs on a thread-pool thread for one chunk queued by GetFiles. A slot without a
            // valid record still advances StartNumber, which keeps the record number in step with
            // the slot index.
            var TI = o as ThreadInfo;
            // Scratch buffer for the 64-bit file reference: bytes 0 to 5 hold the record number
            // and bytes 6 and 7 the sequence number. It is reused for every record, but only bytes
            // 0 to 3 and 6 to 7 are written, so bytes 4 and 5 stay zero.
            byte[] catalogNumber = new byte[16];

            // The chunk's first record number is kept because ThreadsSync is keyed by it, while
            // TI.StartNumber moves on record by record.
            var num = TI.StartNumber;
            // Integer division ignores a trailing partial record in the chunk.
            for (int index = 0; index < TI.Bytes.Length / 1024; index++)
            {   
                var FI = FileRecordInfo_Get(TI, index * 1024);
                if (FI == null)
                {
                    TI.StartNumber++;
                    continue;
                }
                int ci = 0;
                foreach (byte b in BitConverter.GetBytes(TI.StartNumber))
                    catalogNumber[ci++] = b;
                ci = 6;
                foreach (byte b in BitConverter.GetBytes(FI.SequenceNumber))
                    catalogNumber[ci++] = b;
                // With little-endian BitConverter output, record 30 with sequence 2 gives bytes 1E
                // 00 00 00 00 00 02 00, which is the reference 0x000200000000001E.
                FI.FileReference = BitConverter.ToUInt64(catalogNumber, 0);

                #region Arrange synchronized elements

                // record 5 - root folder
                if (TI.StartNumber == 5)
                    RootDirectoryID = FI.FileReference;                
                #endregion
                // Records 0 to 23 are filed under the meta files folder (key 123) and kept only if
                // they carry a name. Later records keep the parent read from their file name
                // attribute and are kept whenever the reference is non-zero. Record 5 also lands
                // under key 123 here, and GetFiles moves it to top level afterwards.
                if (TI.StartNumber > 23)
                {
                    // lock Dictionary to add it correctly
                    var fileInfo = FI.GetFileInformation();
                   
                    lock (Sync)
                    {
                        if (fileInfo.FileReference != 0)
                            Files.Add(fileInfo.FileReference, fileInfo);
                    }
                }
                else
                {
                    var fileInfo = FI.GetFileInformation();
                    lock (Sync)
                    {
                        // meta files folder
                        fileInfo.ParentDirectoryID = 123;

                        if ((fileInfo.FileReference != 0) && (!String.IsNullOrEmpty(fileInfo.Name)))
                            Files.Add(fileInfo.FileReference, fileInfo);
                    }
                }  

                TI.StartNumber++;
                             
            }
            // Marks this chunk finished only after all of its records are in Files; GetFiles waits
            // on this flag before it reads Files.
            lock (Sync)
                ThreadsSync[num] = true;
        }
        /// <summary>
        /// object for threads synchronization
        /// </summary>
        private Object Sync = new object();

        /// <summary>
        /// Only FileSectors is created here; Files and ThreadsSync are recreated on each GetFiles
        /// call.
        /// </summary>
        public NTFS()
        {
            this.FileSectors = new Dictionary<ulong, ulong>();
        }

        /// <summary>
        /// Returns the Files dictionary itself, keyed by file reference, and the next call replaces
        /// it. rootName becomes the name of the entry for MFT record 5.
        /// </summary>
        public override Dictionary<ulong, FileSystemElement> GetFiles(string rootName = "Root")
        {
            Files = new Dictionary<ulong,FileSystemElement>();
            ThreadsSync = new Dictionary<UInt32, bool>();

            // read info record 
            #region read $MFT record init
            byte[] mftRecord = FileSystem.ReadSector(Pointer, 1024, Offset + (long)(this.MFTLogicalCluster * this.SectorsInCluster * this.BytesPerSector));

            // Create info structure and return result

            var TI = new ThreadInfo();
            // Only one 1024-byte record is read here: the one at MFTLogicalCluster, converted to a
            // byte offset past Offset. For example, cluster 786432 with 8 sectors of 512 bytes
            // lies 3221225472 bytes in. This record's data runs say where the rest of the table
            // is. TI.StartSector stays 0 for this parse.
            TI.Bytes = mftRecord;
            NTFS_FileInformation FI = null;
            // Any exception while parsing is swallowed and leaves FI null.
            try
            {
                FI = FileRecordInfo_Get(TI, 0);
            }
            catch
            {}
            #endregion
            // Without a readable $MFT record there is nothing to list.
            if (FI == null)
                return Files;

            // threadNumber serves as both the ThreadsSync key of a chunk and the MFT record number
            // of the chunk's first record.
            UInt32 threadNumber = 0;
            ulong clusterCount = 0;
            ulong startByte = 0, endByte = 0;
            // Each chunk spans 256 clusters, because 2 << 7 is 256. With 8 sectors of 512 bytes
            // that is 1048576 bytes, or 1024 records.
            UInt64 MpByte = this.SectorsInCluster * this.BytesPerSector * (2 << 7);
            UInt64 LastMpByte = MpByte;

            List<UInt32> ThreadNumbers = new List<uint>();

            // get the size of all MFT clusters
            foreach (var drRun in FI.DataRuns)
                clusterCount += drRun.Length;

            // MFT Integration
            if (clusterCount <= 4)  // 4 - NTFS standard for MFT length
                FI.DataRuns[0].Length = (uint)FI.Size/SectorsInCluster/BytesPerSector;
            // When the runs total four clusters or fewer, the first run's length has just been
            // replaced by the record's data size in clusters. For example, a Size of 262144 with 8
            // sectors of 512 bytes gives 64 clusters.
            foreach (var drRun in FI.DataRuns)
            {
                // Run boundaries become byte positions inside the volume, and Offset is added only
                // when reading. StartCluster 786432 with Length 64 and 4096-byte clusters spans
                // bytes 3221225472 up to 3221487616.
                startByte = (ulong)drRun.StartCluster * this.SectorsInCluster * this.BytesPerSector;
                endByte = (ulong)(drRun.StartCluster + (drRun.Length)) * this.SectorsInCluster * this.BytesPerSector;
                for (ulong Map = startByte; Map < endByte; Map += MpByte)
                {   
                    // The last chunk of a run is trimmed to end exactly at the run's end. The
                    // 262144-byte run above fits in a single chunk of that size.
                    if ((Map + MpByte) > endByte)
                        LastMpByte = endByte - Map;
                    else
                        LastMpByte = MpByte;

                    // Chunks are read one after another on this thread; only the record parsing
                    // runs on the pool.
                    byte[] temp = FileSystem.ReadSector(Pointer, (uint)LastMpByte, Offset + (long)Map);
                    // The flag is added as false before the work item is queued, so the wait loop
                    // below treats this chunk as pending until DoWork sets it true.
                    lock (Sync)
                        ThreadsSync.Add(threadNumber, false);
                    ThreadNumbers.Add(threadNumber);
                    var threadInfo = new ThreadInfo();
                    threadInfo.Bytes = temp;
                    threadInfo.StartNumber = threadNumber;
                    threadInfo.StartSector = Map / this.BytesPerSector;
                    // If QueueUserWorkItem returns false, the call is retried every millisecond
                    // until the pool accepts the item.
                    while (!ThreadPool.QueueUserWorkItem(new WaitCallback(this.DoWork), threadInfo))
                    {
                        System.Threading.Thread.Sleep(1);
                    }
                    
                    // A 262144-byte chunk holds 256 records, so the next chunk's first record
                    // number is 256 higher.
                    threadNumber += (uint)(LastMpByte / 1024);

                    // Stop work if canceled
                    if (isCanceled) break;
                }
                // Stop work if canceled
                if (isCanceled) break;
            }
            // try to wait for each thread
            bool wait_continue = true;
            // Polls the flag of every queued chunk, sleeping 1 ms whenever it finds one still
            // false, and ends only when a full pass finds all of them true. After a cancel, the
            // chunks already queued are still waited for.
            while (wait_continue)
            {
                wait_continue = false;
                foreach (var threadnum in ThreadNumbers)
                {
                    if (!ThreadsSync[threadnum])
                    {
                        wait_continue = true;
                        System.Threading.Thread.Sleep(1);
                        break;
                    }
                }
            }
            // This synthetic top-level entry gets its FilesInFolder raised by three directly,
            // because the counting loop below skips parents 0 and 1.
            var fsRoot = new FileSystemElement();
            fsRoot.Name = @"";
            fsRoot.FileReference = FileEntryRoot_Files;
            fsRoot.ParentDirectoryID = 0;
            fsRoot.FilesInFolder++;
            fsRoot.FilesInFolder++;
            fsRoot.FilesInFolder++;
            Files.Add(fsRoot.FileReference, fsRoot);

            // Find $Root folder
            Files[RootDirectoryID].Name = rootName;
            // DoWork filed record 5 under the meta files folder; setting its parent to 0 moves it
            // to top level under rootName.
            Files[RootDirectoryID].ParentDirectoryID = 0;

            // Parent of the folders invented below for parent IDs that have no entry of their own;
            // its count rises once per invented folder.
            var LostFilesRoot = new FileSystemElement();
            LostFilesRoot.Name = @"Lost Files";
            LostFilesRoot.FileReference = FileEntryRoot_LostFiles;
            LostFilesRoot.ParentDirectoryID = 0;
            Files.Add(LostFilesRoot.FileReference, LostFilesRoot);
            
            var MetaFilesRoot = new FileSystemElement();
            MetaFilesRoot.Name = @"Meta Files";
            // This is the same key DoWork gives as parent to records 0 to 23, which ties those
            // records to this folder.
            MetaFilesRoot.FileReference = 123;
            MetaFilesRoot.ParentDirectoryID = 0;
            Files.Add(MetaFilesRoot.FileReference, MetaFilesRoot);

            // Invented folders are gathered in a separate dictionary and merged afterwards,
            // because a Dictionary cannot be added to while it is being enumerated.
            Dictionary<ulong, FileSystemElement> content = new Dictionary<ulong, FileSystemElement>();
            ulong fpr = 0;
            // Count folder contents and collect unknown parent folders
            foreach (var el in Files)
            {
                // Parents 0 and 1 are skipped. A known parent gets its FilesInFolder raised. An
                // unknown parent, say 5000, becomes a folder named D5000 under Lost Files, created
                // once and counted once per child.
                fpr = el.Value.ParentDirectoryID;
                if ((fpr > 1) && (fpr != 0))
                { 
                    if (Files.ContainsKey(fpr))
                        Files[fpr].FilesInFolder++;
                    else
                    {
                        if (!content.ContainsKey(fpr))
                        {
                            // $Lost Folder
                            var fsUnknown = new FileSystemElement();
                            fsUnknown.Name = (fpr > 0) ? "D"+fpr.ToString() : @"Unknown";
                            fsUnknown.FileReference = fpr;
                            fsUnknown.ParentDirectoryID = FileEntryRoot_LostFiles;
                            content.Add(fsUnknown.FileReference, fsUnknown);
                            LostFilesRoot.FilesInFolder++;
                        }
                        content[fpr].FilesInFolder++;
                    }
                    // Stop work if canceled
                    if (isCanceled) break;
                }
            }
            // Invented folders join Files only after counting, so none of them is counted as a
            // child of another entry; Lost Files was already counted as each one was made.
            foreach (var cont in content)
            {
                Files.Add(cont.Key, cont.Value);
                // Stop work if canceled
                if (isCanceled) break;
            }
            // Every entry writes its sector into FileSectors, including synthetic ones with
            // FirstFileSector 0; when entries share a sector, only the last one enumerated
            // remains.
            foreach (var fs in Files)
            {
                FileSectors[fs.Value.FirstFileSector] = fs.Key;
                // Stop work if canceled
                if (isCanceled) break;
            }
            return Files;
        }

        /// <summary>
        /// Creates or overwrites the file at Path and adds the bytes it handles to
        /// RecoveredProgress. An entry with data runs is written from Content when resident, or
        /// else cluster by cluster. An entry without runs is read as one contiguous span starting
        /// at FirstFileSector.
        /// </summary>
        public override void RecoverFile(FileSystemElement FI, string Path)
        {
            this.RecoveredProgress = 0;
            if (FI.DataRuns.Count > 0)
            {
                // The chain is written in order, and a cluster number of 0 ends it.
                List<UInt32> clusters = FI.GetClusterChain();

                using (BinaryWriter writer = new BinaryWriter(File.Create(Path)))
                {
                    long Writed = 0;
                    byte[] temp;

                    // if file is resident
                    if (FI.Content != null)
                    {
                        // FileRecordInfo_Get sized Content from Size, so writing Size bytes from
                        // it covers the whole array.
                        this.RecoveredProgress += FI.Size;
                        writer.Write(FI.Content, 0, (int)FI.Size);
                        writer.Close();
                        return;
                    }

                    foreach (var cluster in clusters)
                    {
                        if (cluster == 0)
                            break;
                        // Each cluster number becomes a starting sector counted from Offset, and
                        // its sectors are read one at a time.
                        ulong startSector = cluster * this.SectorsInCluster;

                        for (int index = 0; index < this.SectorsInCluster; index++)
                        {
                            // The last piece is trimmed so the output stops at Size: Size 1300
                            // with 512-byte sectors writes 512, 512, then 276 bytes. When Size is
                            // an exact multiple of the sector size, one more sector is read and
                            // none of it is written.
                            int bytesCount = (int)this.BytesPerSector;
                            if (Writed + bytesCount > FI.Size)
                                bytesCount = (int)(FI.Size - Writed);

                            temp = FileSystem.ReadSector(Pointer, this.BytesPerSector, Offset + ((long)startSector + index) * this.BytesPerSector);
                            writer.Write(temp, 0, bytesCount);
                            // Writed and RecoveredProgress advance by a full sector rather than by
                            // bytesCount, so Writed ends above Size, which is what the > Size
                            // checks stop on.
                            Writed += this.BytesPerSector;

                            this.RecoveredProgress += this.BytesPerSector;

                            if ((Writed > FI.Size) || isCanceled) break;
                        }
                        if ((Writed > FI.Size) || isCanceled) break;
                    }
                    writer.Close();
                }
            }
            // if no clusters it's SHADOW FILE
            else
            {
                using (BinaryWriter writer = new BinaryWriter(File.Create(Path)))
                {
                    long Writed = 0;
                    byte[] temp;
                    // Reads 100 sectors at a time over Size rounded up to whole sectors, trimming
                    // the final read to the bytes left. Size 60000 with 512-byte sectors gives 118
                    // sectors: 51200 bytes are read at FirstFileSector, then 8800 bytes 100
                    // sectors later.
                    int count = (int)this.BytesPerSector * 100;
                    long length = (FI.Size + (int)this.BytesPerSector - 1) / (int)this.BytesPerSector;

                    for (long i = (long)FI.FirstFileSector; i < (long)FI.FirstFileSector + length; i += 100)
                    {
                        if (Writed + count > FI.Size)
                            count = (int)(FI.Size - Writed);

                        temp = FileSystem.ReadSector(Pointer, count, Offset + i * this.BytesPerSector);
                        writer.Write(temp, 0, count);
                        Writed += count;
                        this.RecoveredProgress += count;
                        if ((Writed > FI.Size) || isCanceled) break;
                
                    }
                    writer.Close();
                }
            }
        }

        internal override Enums.FileSystemTypes FileSystemType
        {
            get { return Enums.FileSystemTypes.NTFS; }
        }

        /// <summary>
        /// Reads the geometry at fixed little-endian offsets in the boot sector, so bytes must hold
        /// at least 0x48 bytes, where the last field ends. SectorsInCluster comes from a single
        /// byte; the other fields are 16, 32 or 64 bits wide.
        /// </summary>
        internal override void Init(byte[] bytes)
        {
            this.BytesPerSector = BitConverter.ToUInt16(bytes, 0x0B);
            this.SectorsInCluster = bytes[0x0D];
            this.ReservedSectors = BitConverter.ToUInt16(bytes, 0x0E);
            this.SectorsPerTrack = BitConverter.ToUInt16(bytes, 0x18);
            this.NumberOfHeads = BitConverter.ToUInt16(bytes, 0x1A);
            this.HiddenSectors = BitConverter.ToUInt32(bytes, 0x1C);
            this.TotalSectors = BitConverter.ToUInt64(bytes, 0x28);
            this.MFTLogicalCluster = BitConverter.ToUInt64(bytes, 0x30);
            this.MFTLogicalClusterMirr = BitConverter.ToUInt64(bytes, 0x38);
            this.ClustersPerSegment = BitConverter.ToUInt32(bytes, 0x40);
            this.ClustersPerBlock = BitConverter.ToUInt32(bytes, 0x44);
        }


        
        /// <summary>
        /// Reads info from File Record and returns it as a new FI class object
        /// Offsets are pointers from the file beginning
        /// MFT entry
        /// </summary>
        /// <param name="TI">ThreadInfo - container for thread parameters</param>
        /// <param name="offset">offset - start point of array</param>
        /// <returns>Returns the file record information or null if no record is found</returns>
        private NTFS_FileInformation FileRecordInfo_Get(ThreadInfo TI, int offset)
        {
            // Returns null unless all four bytes at offset spell FILE. Restoring the update
            // sequence writes into TI.Bytes, so the caller's chunk buffer is changed in place.
            NTFS_FileInformation FI = null;
            NTFS_FileInformation temp = new NTFS_FileInformation();
            byte[] bytes = TI.Bytes;
            int counter = 0;

            if (bytes[offset + 0] == 'F')
                counter++;
            if (bytes[offset + 1] == 'I')
                counter++;
            if (bytes[offset + 2] == 'L')
                counter++;
            if (bytes[offset + 3] == 'E')
                counter++;

            if (counter > 3)
            {
                lock (Sync) this.RecordsFound++;
                NTFS_FileRecord MFTHeader = new NTFS_FileRecord();
                // The last two bytes of each 512-byte block hold the update sequence number; the
                // bytes they replaced are in the update sequence array and are put back first.
                MFTHeader.wFixupOffset = BitConverter.ToUInt16(bytes, offset + 4);
                MFTHeader.wFixupSize = BitConverter.ToUInt16(bytes, offset + 6);
                // For each 512-byte block from the first, with i starting at 1, the array entry at
                // wFixupOffset + 2i goes back into that block's last two bytes. The loop stops
                // after wFixupSize - 1 entries, after two blocks, or before the array would run
                // past the record. wFixupOffset 48 with wFixupSize 3 copies bytes 50–51 to 510–511
                // and 52–53 to 1022–1023.
                for (int i = 1; i < MFTHeader.wFixupSize && i * 512 <= 1024 && MFTHeader.wFixupOffset + i * 2 + 1 < 1024; i++)
                {
                    bytes[offset + i * 512 - 2] = bytes[offset + MFTHeader.wFixupOffset + i * 2];
                    bytes[offset + i * 512 - 1] = bytes[offset + MFTHeader.wFixupOffset + i * 2 + 1];
                }
                // Only the exact values 0 to 3 are matched; any other flags value leaves IsFolder
                // and IsDeleted false and counts as a file.
                MFTHeader.Flags = BitConverter.ToUInt16(bytes, offset + 22);
                // deleted folder
                if (MFTHeader.Flags == 2)
                {
                    temp.IsFolder = true;
                    temp.IsDeleted = true;
                    lock (Sync) this.DeletedFolders++;
                
                }
                // folder
                else if (MFTHeader.Flags == 3)
                {
                    temp.IsFolder = true;
                    lock (Sync) this.FoldersCount++;
                }
                // deleted file
                else if (MFTHeader.Flags == 0)
                {
                    temp.IsDeleted = true;
                    lock (Sync) this.DeletedFiles++;
                }
                // file record
                else if (MFTHeader.Flags == 1)
                    lock (Sync) this.FilesCount++;
                else
                    lock (Sync) this.FilesCount++;

                // AttribOffset, read at 20, is where the first attribute starts; AllLength, read
                // at 28, ends the attribute walk once offset_attr reaches it.
                MFTHeader.RecLength = BitConverter.ToUInt16(bytes, offset + 24);
                MFTHeader.AllLength = BitConverter.ToUInt16(bytes, offset + 28);
                MFTHeader.AttribOffset = BitConverter.ToUInt16(bytes, offset + 20);

                // Becomes bytes 6 and 7 of the file reference that DoWork builds.
                temp.SequenceNumber = BitConverter.ToUInt16(bytes, offset + 16);

                var offset_attr = MFTHeader.AttribOffset + offset;
                // Every read below is kept within recordEnd, which is this record's 1024 bytes or
                // the buffer's end, whichever comes first.
                long recordEnd = Math.Min((long)bytes.Length, (long)offset + 1024);

                NTFS_AttributeInfo Attrib = null;
                bool bFlagSD = false;

                // Walks attributes by their FullLength. It stops at the 0xFFFFFFFF end marker, on
                // a zero or overlong length, on a header that would cross recordEnd, or once the
                // next attribute would start at or past AllLength.
                while (true)
                {
                    Attrib = new NTFS_AttributeInfo();

                    // Four bytes are needed for the type, and 24 for the header fields read below,
                    // the last of which ends at 22.
                    if (offset_attr + 4 > recordEnd)
                        break;
                    Attrib.Type = BitConverter.ToUInt32(bytes, (int)offset_attr);
                    if (Attrib.Type == 0xFFFFFFFF)
                        break;
                    if (offset_attr + 24 > recordEnd)
                        break;

                    Attrib.FullLength = BitConverter.ToUInt32(bytes, (int)(offset_attr + 4));
                    Attrib.NonResFlag = bytes[(int)offset_attr + 8];
                    Attrib.NameLength = bytes[(int)offset_attr + 9];
                    Attrib.AttributeLength = BitConverter.ToUInt32(bytes, (int)(offset_attr + 16));
                    Attrib.AttributeOffset = BitConverter.ToUInt16(bytes, (int)(offset_attr + 20));

                    long attrEnd = offset_attr + Attrib.FullLength;
                    // A FullLength of 0 would revisit the same attribute forever, so it ends the
                    // walk.
                    if (Attrib.FullLength == 0 || attrEnd > recordEnd)
                        break;

                    switch (Attrib.Type)
                    {
                            // Standard Information
                        case 0x10:
                            // The three timestamps lie at 0, 8 and 24 in the value, so 32 bytes
                            // must fit inside the attribute.
                            if (offset_attr + Attrib.AttributeOffset + 32 <= attrEnd)
                                UpdateStandardInformation(temp, bytes, (uint)(offset_attr + Attrib.AttributeOffset));
                            break;
                        // File Name
                        case 0x30:
                            // 67 bytes cover the parent reference, the name length at 64, the name
                            // space at 65 and the first name byte.
                            if (offset_attr + Attrib.AttributeOffset + 67 <= attrEnd)
                                UpdateAttributeFileName(temp, bytes, (uint)(offset_attr + Attrib.AttributeOffset));
                            break;
                        // Non resident Data
                        case 0x80:
                            // A named data attribute is an alternate stream, not the file's data.
                            if (Attrib.NameLength != 0)
                                break;
                            // For non-resident data the run-list offset is at 32 and the size at
                            // 48 of the attribute, and 56 bytes cover both.
                            if (Attrib.NonResFlag == 1)
                            {
                                if (offset_attr + 56 > attrEnd)
                                    break;
                                Attrib.OffsetDataRuns = BitConverter.ToUInt16(bytes, (int)(offset_attr + 32));
                                temp.DataRuns = this.ProcessDataRuns(bytes, (uint)(offset_attr + Attrib.OffsetDataRuns));
                                temp.Size = BitConverter.ToInt64(bytes, (int)(offset_attr + 48));
                                // A size above 10000000000 whose byte at 52 is zero, or a negative
                                // size, is reread as its low 32 bits only: 2^40 + 4096 with byte
                                // 52 zero becomes 4096.
                                if (((temp.Size > 10000000000) && (bytes[offset_attr + 52] == 0)) || (temp.Size < 0))
                                    temp.Size = BitConverter.ToUInt32(bytes, (int)(offset_attr + 48));
                                // The first run's start cluster in sectors: cluster 1000 with 8
                                // sectors per cluster gives sector 8000.
                                if (temp.DataRuns.Count > 0)
                                    temp.FirstFileSector = (ulong)temp.DataRuns[0].StartCluster * this.SectorsInCluster;

                                // Name is known here only if a file name attribute came earlier in
                                // the record than this data attribute.
                                if ((!string.IsNullOrEmpty(temp.Name)) && (temp.Name.Contains(@"$BadClus")))
                                {
                                    temp.Size = 0;
                                    temp.DataRuns = new List<DataRun>();
                                    temp.FirstFileSector = 0;
                                    
                                }
                            }
                            else
                            {
                                // Resident: Size is the value length read at 16, and the value
                                // itself is copied from 24 bytes into the attribute.
                                temp.Size = Attrib.AttributeLength;
                                
                                // If RESIDENT attribute, store here MFT start position 
                                // where in DataRuns - cluster where it is 
                                temp.FirstFileSector = TI.StartSector + (ulong)offset / (ulong)BytesPerSector;
                                // A one-cluster run pointing at the record keeps DataRuns
                                // non-empty, so RecoverFile takes its run-based path, where
                                // Content is written. StartSector 6291456 and offset 3072 with
                                // 512-byte sectors give sector 6291462, and with 8 sectors per
                                // cluster that is cluster 786432.
                                temp.DataRuns = new List<DataRun>();
                                DataRun dr = new DataRun();
                                dr.Length = 1;
                                dr.StartCluster = (uint)(temp.FirstFileSector) / this.SectorsInCluster;
                                temp.DataRuns.Add(dr);
                                // Content is kept only for values under 1024 bytes that fit inside
                                // the attribute; otherwise it stays null.
                                if (temp.Size < 1024 && offset_attr + 24 + temp.Size <= attrEnd)
                                {
                                    temp.Content = new byte[temp.Size];
                                    Buffer.BlockCopy(bytes, (int)(offset_attr + 24), temp.Content, 0, (int)temp.Size);

                                }
                            }
                            break;
                        // FF FF FF FF
                        case 0xFFFFFFFF:
                            bFlagSD = true;
                            break;
                    }
                    if (bFlagSD)
                        break;
                    // The next attribute starts FullLength bytes further on; AllLength counts from
                    // the record's start, hence the + offset.
                    offset_attr += Attrib.FullLength;
                    if (offset_attr >= (MFTHeader.AllLength + offset))
                        break;
                }
                FI = temp;
            }
            return FI;
        }
        /// <summary>
        /// Converts the times of the $STANDARD INFORMATION attribute 
        /// from binary to DateTime objects
        /// </summary>
        /// <param name="FI">container for file parameters</param>
        /// <param name="bytes">array of bytes - start file buffer</param>
        /// <param name="offset">offset - start point</param>
        public void UpdateStandardInformation(NTFS_FileInformation FI, byte[] bytes, uint offset)
        {   
            // The value at 16 between these timestamps is not read.
            FI.Creation = TicksToDate(BitConverter.ToInt64(bytes, (int)offset));
            FI.Altered = TicksToDate(BitConverter.ToInt64(bytes, (int)(offset+8)));
            FI.Read = TicksToDate(BitConverter.ToInt64(bytes, (int)(offset+24)));
        }

        /// <summary>
        /// NTFS times count 100 ns ticks from a base 1600 years after DateTime's year 1, so adding
        /// 1600 years converts between them. Negative values, and values that would pass
        /// DateTime.MaxValue after the shift, give DateTime.MinValue.
        /// </summary>
        private static DateTime TicksToDate(long ticks)
        {
            if (ticks < 0 || ticks > DateTime.MaxValue.AddYears(-1600).Ticks)
                return DateTime.MinValue;
            return new DateTime(ticks).AddYears(1600);
        }
        /// <summary>
        /// GetNumFixedSize - returns an unsigned value of the given length
        /// </summary>
        private UInt64 GetNumFixedSize(byte[] bytes, uint offset, uint length)
        {
            // Reads a little-endian unsigned field of 1 to 4 bytes; any other length, 0 included,
            // gives 0. The 3-byte case reads four bytes and shifts the fourth out, so bytes 10 20
            // 30 FF give 0x302010.
            UInt64 Num = 0;
            switch (length)
            {
                case 1:
                    Num = bytes[offset];
                    break;
                case 2:
                    Num = BitConverter.ToUInt16(bytes, (int)offset);
                    break;
                case 3:
                    Num = (uint)(BitConverter.ToInt32(bytes, (int)offset) << 8);
                    Num = Num >> 8;
                    break;
                case 4:
                    Num = BitConverter.ToUInt32(bytes, (int)offset);
                    break;
            }
            return Num;
        }
        /// <summary>
        /// GetNumFixedSizeNeg - returns a signed value of the given length
        /// </summary>
        private Int64 GetNumFixedSizeNeg(byte[] bytes, uint offset, uint length)
        {

            // Reads a signed field of 1 to 4 bytes; other lengths give 0. The 1- and 3-byte cases
            // apply two's complement by hand: F0 gives 240 - 256 = -16, and 00 00 FF gives
            // 0xFF0000 - 0x1000000 = -65536. The 2- and 4-byte cases take their sign from
            // BitConverter.
            Int64 Num = 0;
            switch (length)
            {
                case 1:
                    Num = bytes[offset];
                    if (Num >= 0x80L)
                        Num -= 0x100L;
                    break;
                case 2:
                    Num = BitConverter.ToInt16(bytes, (int)offset);
                    if (Num >= 0x8000L)
                        Num -= 0x10000L;
                    break;
                case 3:
                    Num = (uint)(BitConverter.ToInt32(bytes, (int)offset) << 8);
                    Num = Num >> 8;
                    if (Num >= 0x800000L)
                        Num -= 0x1000000L;
                    break;
                case 4:
                    Num = BitConverter.ToInt32(bytes, (int)offset);
                    if (Num >= 0x80000000L)
                        Num -= 0x100000000L;
                    break;
            }
            return Num;
        }
        /// <summary>
        /// ProcessDataRuns - processes source bytes and 
        /// extracts information about the non-resident file
        /// returns the list of its data runs
        /// </summary>
        /// <param name="bytes">bytearray - source</param>
        /// <param name="offset">offset - start point</param>
        public List<DataRun> ProcessDataRuns(byte[] bytes, uint offset)
        {
            // Each run entry starts with a header byte whose low nibble sizes the length field and
            // whose high nibble sizes the offset field, and a zero header ends the list. Entries
            // 31 40 00 10 0C, then 21 08 00 F0, give 64 clusters at 790528 and then 8 clusters at
            // 790528 - 4096 = 786432.
            List<DataRun> clusters = new List<DataRun>();

            // Without two bytes left there is no room for a header and a terminator, so an empty
            // list is returned.
            if ((long)offset + 2 > bytes.Length)
                return clusters;
            // Records lie at multiples of 1024 in the buffer; the runs end with their record.
            uint recordEnd = offset / 1024 * 1024 + 1024;
            byte FirstByte = bytes[offset];
            byte offsetFieldSize = 0;
            byte lengthFieldSize = 0;
            UInt64 clust = 0;
            Int64 clusoffs = 0;
            Int64 Save_LCN = 0;

            while (FirstByte != 0)
            {
                // Get size bytes of runlength and offset
                offsetFieldSize = (byte)(FirstByte >> 4);
                lengthFieldSize = (byte)((byte)(FirstByte << 4) >> 4);
                // The entry plus two further bytes must fit in the buffer, or decoding stops with
                // the runs found so far.
                if ((long)offset + 1 + lengthFieldSize + offsetFieldSize + 2 > bytes.Length)
                    break;
                clust = GetNumFixedSize(bytes, ++offset, lengthFieldSize);     //clusters count
                clusoffs = GetNumFixedSizeNeg(bytes, offset + lengthFieldSize, offsetFieldSize);
                offset += (uint)offsetFieldSize + (uint)lengthFieldSize;
                // Save_LCN holds the previous run's absolute start, and later offsets are added to
                // it; while it is still 0, the offset is taken as absolute.
                if (Save_LCN != 0)
                    clusoffs += Save_LCN;
                Save_LCN = clusoffs;
                // Length and start are cut to 32 bits when stored.
                clusters.Add(new DataRun() { Length = (uint)clust, StartCluster = (uint)clusoffs });
                if (offset >= recordEnd)
                    break;
                FirstByte = bytes[offset];
            }
            return clusters;
        }
        /// <summary>
        /// FI - container for file parameters
        /// </summary>
        public void UpdateAttributeFileName(NTFS_FileInformation FI, byte[] bytes, uint offset)
        {
            // The value begins with the 8-byte parent reference, which is stored whole as
            // ParentDirectoryID. The name length in characters is at 64, the name space at 65, and
            // the UTF-16 name at 66. Each file name attribute overwrites ParentDirectoryID, so the
            // last one in the record wins.
            if ((long)offset + 67 > bytes.Length)
                return;
            FI.ParentDirectoryID = BitConverter.ToUInt64(bytes, (int)offset);

            byte ucFileNameLenUni = bytes[offset + 64];
            byte ucFileNameSpaceID = bytes[offset + 65];
            if ((long)offset + 66 + ucFileNameLenUni * 2 > bytes.Length)
                return;

            // Name space 2 fills ShortName, while 0, 1 and 3 fill Name, the last such attribute
            // winning; any other value sets only the parent.
            if (ucFileNameSpaceID == 0x02)
            {
                byte[] filename = new byte[ucFileNameLenUni * 2];
                for (int i = 0; i < ucFileNameLenUni*2; i++)
                {
                    filename[i] = bytes[offset + 66 + i];
                }
                FI.ShortName = Encoding.Unicode.GetString(filename).Trim();
                return;
            }
            if ((ucFileNameSpaceID == 0x00) || (ucFileNameSpaceID == 0x01) || (ucFileNameSpaceID == 0x03))
            {
                byte[] filename = new byte[ucFileNameLenUni * 2];
                for (int i = 0; i < ucFileNameLenUni * 2; i++)
                {
                    filename[i] = bytes[offset + 66 + i];
                }
                FI.Name = Encoding.Unicode.GetString(filename).Trim();
                return;
            }
        }
    }
    
    /// <summary>
    /// FileRecordInfo_Get fills only the fixup, flags, length and attribute-offset fields; the rest
    /// keep their defaults.
    /// </summary>
    public class NTFS_FileRecord
    {
        public uint wFixupOffset;
        public uint wFixupSize;
        public ulong n64LogSeqNumber;
        public uint SequenceNumber;
        public uint wHardLinks;
        public uint AttribOffset;
        public ushort Flags;
        public uint RecLength;
        public uint AllLength;
        public ulong n64BaseMftRec;
        public uint wNextAttrID;
        public uint wFixupPattern;
        public uint dwMFTRecNumber;
    }

    /// <summary>
    /// A new instance is made for each attribute visited in the walk.
    /// </summary>
    public class NTFS_AttributeInfo
    {
        public uint Type;
        public uint FullLength;
        public byte NonResFlag;
        public byte NameLength;
        public UInt16 NameOffset;
        public uint Flags;
        public uint ID;
        public uint AttributeLength;
        public UInt16 AttributeOffset;
        public UInt32 OffsetDataRuns;
    }

    /// <summary>
    /// The parse result of one record. DataRuns starts as an empty list and Name as an empty
    /// string, while ShortName and Content start null.
    /// </summary>
    public class NTFS_FileInformation
    {
        public NTFS_FileInformation()
        {
            DataRuns = new List<DataRun>();
            Name = String.Empty;
        }

        public DateTime Creation { get; set; }
        public DateTime Altered { get; set; }
        public DateTime Read { get; set; }
        public long Size { get; set; }
        public string ShortName { get; set; }
        public string Name { get; set; }
        public List<DataRun> DataRuns { get; set; }
        public bool IsFolder { get; set; }
        /// <summary>
        /// Parent Directory ID (I-Node, MFT record number).
        /// </summary>
        public ulong ParentDirectoryID { get; set; }
        public bool IsDeleted { get; set; }
        public UInt64 FileReference { get; set; }
        public ushort SequenceNumber { get; set; }
       
        /// <summary>
        /// NTFS - where is file begins on the disk (sector number)
        /// </summary>
        public ulong FirstFileSector { get; set; }
        public byte[] Content { get; set; }

        /// <summary>
        /// The name falls back to ShortName when Name is empty, and to an empty string if both are.
        /// DataRuns and Content are handed over as the same list and array, not copies.
        /// </summary>
        public FileSystemElement GetFileInformation()
        {
            var FSE = new FileSystemElement();
            FSE.IsDeleted = this.IsDeleted;
            FSE.IsFile = !this.IsFolder;
            FSE.Size = this.Size;
            
            FSE.DateCreated = this.Creation;
            FSE.DateWrite = this.Altered;
            FSE.LastAccess = this.Read;
            if (String.IsNullOrEmpty(this.Name))
                FSE.Name = this.ShortName;
            else
                FSE.Name = this.Name;
            if (String.IsNullOrEmpty(FSE.Name))
                FSE.Name = String.Empty;
            FSE.FileReference = FileReference;
            FSE.ParentDirectoryID = this.ParentDirectoryID;
            FSE.DataRuns = this.DataRuns;
            FSE.FirstFileSector = this.FirstFileSector;
            FSE.Content = this.Content;
            return FSE;
        }
    }

    /// <summary>
    /// 32 bytes of a long file name part
    /// </summary>
    public class PartLongName
    {
        public byte[] bytes = new byte[32];
    }
}
