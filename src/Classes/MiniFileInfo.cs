/*
 * Holds an extension, an icon bitmap and a type name; GetFileInfo.Get fills Extension and Type for
 * its cache.
 */
using System;
using System.Windows.Forms;
using System.Resources;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Win32;
using System.Drawing;

namespace FileRecovery.Classes
{
    public class MiniFileInfo
    {
        public string Extension { get; set; }
        public Bitmap Icon { get; set; }
        public string Type { get; set; }
    }
}
