// Stand-in for the maker's CommonLibrary (not to be had): settings kept as XML files in the user's
// application data folder, one file per settings class.
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace CommonLibrary.BaseClasses
{
	public abstract class BaseSettings<T> where T : BaseSettings<T>, new()
	{
		private static readonly object sync = new object();
		private static T instance;
		private readonly string name;

		/// <summary>
		/// name is the settings file's name; empty gives the class name. Each [DefaultValue] is
		/// applied here, so a value the file leaves out keeps its default.
		/// </summary>
		protected BaseSettings(string name)
		{
			this.name = string.IsNullOrEmpty(name) ? typeof(T).Name : name;
			foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(this))
			{
				var value = property.Attributes[typeof(DefaultValueAttribute)] as DefaultValueAttribute;
				if (value != null && !property.IsReadOnly)
					property.SetValue(this, value.Value);
			}
		}

		/// <summary>
		/// The one instance, loaded from its file the first time, or new when there is none.
		/// </summary>
		public static T GetSettings()
		{
			lock (sync)
			{
				if (instance == null)
				{
					var settings = new T();
					try
					{
						using (var stream = File.OpenRead(settings.FileName))
							settings = (T)new XmlSerializer(typeof(T)).Deserialize(stream);
					}
					catch (Exception)
					{
						// No file yet, or one that can't be read: the defaults stand.
					}
					instance = settings;
				}
				return instance;
			}
		}

		public void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FileName));
			using (var stream = File.Create(FileName))
				new XmlSerializer(typeof(T)).Serialize(stream, this);
		}

		private string FileName
		{
			get { return Path.Combine(Folders.Data, name + ".xml"); }
		}
	}

	internal static class Folders
	{
		/// <summary>
		/// The program's folder in the user's application data: settings and the log.
		/// </summary>
		internal static string Data
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.ProductName); }
		}

		/// <summary>
		/// Translation files lie beside the program.
		/// </summary>
		internal static string Languages
		{
			get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages"); }
		}
	}

	public class TargetFolderSettings : BaseSettings<TargetFolderSettings>
	{
		[DefaultValue("")]
		public string TargetFolder { get; set; }

		[DefaultValue(true)]
		public bool KeepTheFolderStructure { get; set; }

		public TargetFolderSettings() : base("")
		{
		}
	}

	public class LanguageSettings : BaseSettings<LanguageSettings>
	{
		public const string English = "English";

		[DefaultValue(English)]
		public string Language { get; set; }

		public LanguageSettings() : base("")
		{
		}
	}
}
