/*
 * Caches one MiniFileInfo per lowercased extension and fills its Type from the registry under
 * HKEY_CLASSES_ROOT. Get checks the static dictionary first and builds and stores an entry only on
 * a miss, so later calls with the same extension return the same object.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Resources;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Win32;

namespace FileRecovery.Classes
{
	public class GetFileInfo
	{
		static Dictionary<string,MiniFileInfo> filesInfo=new Dictionary<string,MiniFileInfo>();
		/// <summary>
		/// Follows default values from key to key. If key .abc has default "abcfile" and abcfile
		/// has default "ABC Document" with no key of that name, the result is "ABC Document". An
		/// extension without a key comes back unchanged.
		/// </summary>
		static string GetFileType(string ext)
		{
		    if (String.IsNullOrEmpty(ext))
			{
		        return ("");
		    }
		    RegistryKey rk = Registry.ClassesRoot.OpenSubKey(ext);
		    {
		        while(rk!=null)
				{	
					string type = rk.GetValue("") as string;
					rk.Close();
					if(type==null)
					{
						return ext;
					}
					rk=Registry.ClassesRoot.OpenSubKey(type);
					if(rk==null)
					{
						return type;
					}
					ext=type;
				}
			}
        	return ext;
		}
		static public MiniFileInfo Get(string extension="")
		{
			MiniFileInfo ans=null;
			extension=extension.ToLower();
			if(filesInfo.ContainsKey(extension))
			{
				ans=filesInfo[extension];
			}
			else
			{
				ans=new MiniFileInfo();
				ans.Extension=extension;
				ans.Type=GetFileType(extension);
				filesInfo.Add(extension,ans);
			}
			
			return ans;
		}
	}
}
