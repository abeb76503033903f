/*
 * Builds, once, a shared ImageList and a table of FileDescription entries keyed by lowercased
 * extension, taken from the dot-prefixed subkeys of HKEY_CLASSES_ROOT. Each entry gets its
 * description from the default value, its category from PerceivedType and a small icon from
 * IconFromExtension. CreateIcoList is an instance method but fills only static state, and it must
 * run before GetCategories, GetDescription or any FileDescription.ico access, since those read
 * what it creates. GetPicN works on its own and asks the shell for a file's small icon.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Drawing;
using BlackFox.Win32;
using System.Runtime.InteropServices;

namespace Helper
{
    public class ExtensionsHelper
	{
		#region Variables
		public static ImageList images;
		private static RegistryKey key = Registry.ClassesRoot;
		private static Dictionary<string, FileDescription> File_Descriptions;
		private static Dictionary<string, string> Categories;

		/// <summary>
		/// The translated "Other" text serves as the default category of every FileDescription and
		/// is always the first key in Categories.
		/// </summary>
		private static string sOtherGroup=StringTranslator.Translate("Other");
		#endregion
		public static Bitmap GetPicN(string Filename)
		{
		    IntPtr hImgSmall;
		    Windows32.SHFILEINFO shinfo = new Windows32.SHFILEINFO();
		
		    // The flags are SHGFI_ICON with SHGFI_SMALLICON; a zero result means the shell found
		    // nothing, and null is returned.
		    hImgSmall =Windows32.SHGetFileInfo(Filename,0,ref shinfo,(uint)Marshal.SizeOf(shinfo),0x100|0x1);

		    if(hImgSmall==IntPtr.Zero)
			{
		        return null;
		    }
		    Icon myIcon = Icon.FromHandle(shinfo.hIcon);
		    Bitmap bitmap = myIcon.ToBitmap();
		    // The bitmap is a copy; the icon and the shell's handle are released here.
		    myIcon.Dispose();
		    Windows32.DestroyIcon(shinfo.hIcon);
		    return bitmap;
		}
        public void CreateIcoList()
		{
			if(images!=null)
				return;
            images = new ImageList();
			images.ColorDepth = ColorDepth.Depth32Bit;
			File_Descriptions=new Dictionary<string, FileDescription>();
			Categories=new Dictionary<string, string>();
	        Categories.Add(sOtherGroup,sOtherGroup);
			// These four images must keep indexes 0 to 3, because FileDescription falls back to
			// index 3, the document image.
			images.Images.Add(FileRecovery.Properties.Resources.m);
			images.Images.Add(FileRecovery.Properties.Resources.mup);
			images.Images.Add(FileRecovery.Properties.Resources.mdown);
			images.Images.Add(FileRecovery.Properties.Resources.document);
					
            string[] ex = key.GetSubKeyNames();
            
			foreach (string sName in ex)
			{
				if(sName.Length>0)
				if (sName[0] == '.')
				{

					FileDescription fd=new FileDescription();
					fd.Extension=sName;
					RegistryKey rk = key.OpenSubKey(sName);

					string[] subs = rk.GetValueNames();
					foreach (string s in subs)
					{
			            switch (s)
			            {
			                case "":
								// The default value names a class key. That key's own default
								// replaces the class name as the description. If the key is absent
								// or has no default value, the exception is swallowed and the
								// class name stays.
								fd.Description = rk.GetValue(s).ToString();
								try{
									using(RegistryKey ck=Registry.ClassesRoot.OpenSubKey(fd.Description,false))
									{
										string kk=fd.Description=ck.GetValue("").ToString();
										if(kk.Length>0)fd.Description=kk;
									}
								}catch{}
			                    continue;
			                case "PerceivedType":
			                	fd.Category = rk.GetValue(s).ToString();
								if(fd.Category.Length>0)
								{
									// Capitalizes the first letter, so "text" becomes "Text". Each
									// distinct category is added to Categories once.
									fd.Category = fd.Category[0].ToString().ToUpper() + fd.Category.Remove(0, 1);
									if(!Categories.ContainsKey(fd.Category))
									{
										Categories.Add(fd.Category,fd.Category);
									}
								}
								continue;
			            }
					}
					rk.Close();
					
					try{
					// The ico setter appends the bitmap to images. If IconFromExtension throws,
					// the entry keeps the document image.
					fd.ico=BlackFox.Win32.Icons.IconFromExtension(sName, BlackFox.Win32.Icons.SystemIconSize.Small).ToBitmap();
					}catch{
						fd.ImageIndex=3;
					}
					// For extensions that differ only in case, the first entry read wins.
					if(!File_Descriptions.ContainsKey(sName.ToLower()))
					File_Descriptions.Add(sName.ToLower(), fd);
				}
			}
		}
		public static List<string> GetCategories()
		{
			return new List<string>(Categories.Values);
		}
		public static FileDescription GetDescription(string extension)
		{
			FileDescription fd=null;
			if (File_Descriptions.ContainsKey(extension.ToLower()))
					fd = File_Descriptions[extension.ToLower()];
			if (fd!=null)
				return fd;
			// An unknown extension gets a fresh default entry that is not stored, with an empty
			// description, the Other category and image 3.
			return new FileDescription();
		}
		public class FileDescription
		{
		    public Bitmap ico {
				get{return (Bitmap)images.Images[ImageIndex];}
				set{
						if(value==null)
						{
							ImageIndex=3;
							return;
						}
						// Count taken before Add is the new image's index, so with the four base
						// images the first added icon gets index 4.
						ImageIndex=images.Images.Count;
						images.Images.Add(value);
					}
			}
		    public string Extension = "";
		    public string Description = "";
		    public string Category = sOtherGroup;
			public int ImageIndex=3;
		}
	}
}
