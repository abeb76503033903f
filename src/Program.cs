/*
 * Starts the application by setting a Limitation value, a price string, an error catcher and the
 * log level, then showing the language dialog on the first run, then opening the main wizard form.
 */
using System;
using System.Windows.Forms;
using CommonLibrary.Classes;
using CommonLibrary.BaseClasses;
using FileRecovery.Properties;
using CommonLibrary.GlobalException;
using CommonLibrary.Forms;

namespace FileRecovery
{
	static class Program
	{
		/// <summary>
		/// Точка входа главного приложения.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Limitation.GetInstance().fc=10;
			ProgrammResourse._ProgrammResourse.ProgrammPrice = "$ 19.95";
			ErrorsCather ec = new ErrorsCather();
			Log.GetInstance().GetSettings().WriteLevel = Log.LogLevels.Wrong;
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			// FirstStart is saved as false right after the dialog closes, so the dialog appears
			// only on the first launch.
			if(BaseSettings<Settings>.GetSettings().FirstStart)
			{
				using(LanguageForm lf = new LanguageForm())
				{
					lf.ShowDialog();
				}
				BaseSettings<Settings>.GetSettings().FirstStart=false;
				BaseSettings<Settings>.GetSettings().Save();
			}
			Application.Run(new MainForm());
		}
	}
}
