/*
 * Reports FileSystemTypes.Unknown and does nothing else. Init ignores its bytes, GetFiles returns
 * the inherited Files whatever rootName is, and RecoverFile writes nothing.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Win32;
using System.Management;
using FileRecovery.Enums;

namespace FileRecovery.Classes
{
    public class UnknownFS:FileSystem
    {
        internal override void Init(byte[] bytes)
        {
        }

        public override Dictionary<ulong, FileSystemElement> GetFiles(string rootName="Root")
        {
		    return Files;
		}

        public override void RecoverFile(FileSystemElement FI,string Path)
        {
		}

		internal override FileSystemTypes FileSystemType
		{
		    get { return FileSystemTypes.Unknown; }
		}
    }
}
