// Stand-in for the maker's CommonLibrary (not to be had): the trial limit, the price, the log,
// the error catcher and the path helpers.
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using CommonLibrary.BaseClasses;
using CommonLibrary.Classes;

namespace CommonLibrary.Classes
{
	/// <summary>
	/// The trial: an unregistered copy recovers fc files a run of the program. Nothing here
	/// registers the copy.
	/// </summary>
	public class Limitation
	{
		private static readonly Limitation instance = new Limitation();
		private int recovered;

		/// <summary>
		/// Files the trial recovers.
		/// </summary>
		public int fc;

		public static Limitation GetInstance()
		{
			return instance;
		}

		/// <summary>
		/// Called after each recovered file. Once fc files are recovered it tells the user, on the
		/// UI thread, that the trial recovers no more, and returns true. The icon and the kind of
		/// limit (callers pass 0) are taken as they come; the message box shows neither.
		/// </summary>
		public bool TrialExpired(Bitmap icon, int kind)
		{
			if (Interlocked.Increment(ref recovered) < fc)
				return false;
			string text = string.Format(StringTranslator.Translate("This is an unregistered copy: the trial version recovers only {0} files. Please register to recover more."), fc);
			Form owner = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
			Action show = () => MessageBox.Show(owner, text, StringTranslator.Translate("Trial version"), MessageBoxButtons.OK, MessageBoxIcon.Information);
			if (owner != null && owner.InvokeRequired)
				owner.Invoke(show);
			else
				show();
			return true;
		}
	}

	public class ProgrammResourse
	{
		public static ProgrammResourse _ProgrammResourse = new ProgrammResourse();

		public string ProgrammPrice { get; set; }
	}

	public class Log
	{
		public enum LogLevels
		{
			Info,
			Wrong,
			Error
		}

		public class LogSettings
		{
			public LogLevels WriteLevel { get; set; }
		}

		private static readonly Log instance = new Log();
		private readonly LogSettings settings = new LogSettings();

		public static Log GetInstance()
		{
			return instance;
		}

		public LogSettings GetSettings()
		{
			return settings;
		}

		private static string FileName
		{
			get { return Path.Combine(Folders.Data, "log.txt"); }
		}

		/// <summary>
		/// Appends the text to the log file when its level is at or above WriteLevel.
		/// </summary>
		public void Write(string text, LogLevels level)
		{
			if (level < settings.WriteLevel)
				return;
			lock (this)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(FileName));
				File.AppendAllText(FileName, string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}: {2}{3}", DateTime.Now, level, text, Environment.NewLine));
			}
		}
	}

	public static class StringRemovePathSeparator
	{
		public static string RemoveLastPathSeparator(string path)
		{
			return path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
		}
	}

	public static class StringPathInvalidCharsRemove
	{
		public static string PathInvalidCharsRemove(string name)
		{
			foreach (char c in Path.GetInvalidFileNameChars())
				name = name.Replace(c.ToString(), "");
			return name;
		}
	}
}

namespace CommonLibrary.GlobalException
{
	/// <summary>
	/// Catches unhandled errors, on the UI thread and off it, writes them to the log and shows
	/// them.
	/// </summary>
	public class ErrorsCather
	{
		public ErrorsCather()
		{
			Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
			Application.ThreadException += (s, e) => Catch(e.Exception);
			AppDomain.CurrentDomain.UnhandledException += (s, e) => Catch(e.ExceptionObject as Exception);
		}

		private static void Catch(Exception ex)
		{
			Log.GetInstance().Write(ex.ToString(), Log.LogLevels.Error);
			MessageBox.Show(ex.Message, StringTranslator.Translate("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}
