/*
 * Reports its type as exFAT and answers GetFiles with the Files dictionary held by the FileSystem
 * base, which the base constructor creates empty.
 */
using System.Collections.Generic;

namespace FileRecovery.Classes
{
    public class ExFat : FileSystem
    {
        /// <summary>
        /// Returns the shared Files instance itself, so callers see and change the same dictionary.
        /// </summary>
        public override Dictionary<ulong, FileSystemElement> GetFiles(string rootName = "Root")
        {
            return Files;
        }

        public override void RecoverFile(FileSystemElement FI, string Path)
        {
        }

        internal override FileRecovery.Enums.FileSystemTypes FileSystemType
        {
            get
            {
                return FileRecovery.Enums.FileSystemTypes.ExFAT;
            }
        }

        internal override void Init(byte[] bytes)
        {
        }
    }
}
