using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using FileRecovery.Enums;

namespace FileRecovery.Classes
{
    /// <summary>
    /// Класс для инкапсуляции файла (файла или папки) из файловой системы
    /// </summary>
    public class FileSystemElement
    {

        string ext;  //extension
        public string Extension
        {
            get
            {
                // The extension is computed once and cached, so later changes to Name or IsFile do
                // not change it.
                if (ext == null)
                {
                    ext = "";
                    int index = 0;
                    if (this.IsFile && !string.IsNullOrEmpty(Name.Trim()))
                    {
                        // Index must be above 0, so a name that only starts with a dot has no
                        // extension. The result keeps the dot and is lower case. Example:
                        // "Report.TXT" gives ".txt".
                        if ((index = Name.LastIndexOf('.')) > 0)
                        {
                            ext = Name.Remove(0, index).ToLower();
                        }
                    }
                }
                return ext;
            }
        }

        public FileSystemElement()
        {
            this.DataRuns = new List<DataRun>();
            this.Name = string.Empty;
            this.ReservedFilesInFolder = new List<ulong>();
        }
        //Ссылка на файл, описывающий каталог, в котором находится данный файл.
        public ulong ParentDirectoryID { get; set;
 }
        public ulong ParentType_____ID { get; set; }
        public ulong ParentAccess___ID { get; set; }
        public ulong ParentCreate___ID { get; set; }
        public ulong ParentWrite____ID { get; set; }
        /// <summary>
        /// Можно ли далее анализировать DataRun 
        /// </summary>
        [DefaultValue(false)]
        public bool IsInitDataRun { get; set; }

        /// <summary>
        /// Counter of file entry
        /// </summary>
        public ulong FileReference { get; set; }
        public Attributes Attribute { get; set; }
        public bool IsDeleted { get; set; }
        /// <summary>
        /// Включать/скрывать в tagger удаленные файлы 
        /// </summary>
        [DefaultValue(false)]
        public bool IsIncludeDeleted { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime LastAccess { get; set; }
        public DateTime DateWrite { get; set; }
        public bool IsFile { get; set; }
        public long Size { get; set; }
        public ulong FirstFileSector { get; set; }
        public string Name { get; set; }
        public List<DataRun> DataRuns { get; set; }
        public int FilesInFolder { get; set; }
        public List<ulong> ReservedFilesInFolder { get; set; }

        public override string ToString()
        {
            return this.Name;
        }
        /// <summary>
        /// Получение всех кластеров в цепочке
        /// </summary>
        /// <returns></returns>
        public List<uint> GetClusterChain()
        {
            List<uint> Result = new List<uint>();
            foreach (var DataRun in DataRuns)
            {
                for (uint i = 0; i < DataRun.Length; i++)
                {
                    Result.Add(DataRun.StartCluster + i);
                }
            }
            return Result;
        }

        /// <summary>
        /// Удаленный файл может содержать поврежденную информацию.
        /// </summary>
        public byte[] Content { get; set; }

    }
}
