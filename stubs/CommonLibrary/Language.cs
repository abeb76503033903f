// Stand-in for the maker's CommonLibrary (not to be had): the UI language. Translations are text
// files beside the program, Languages/<name>.txt, one "English text=translation" a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using CommonLibrary.BaseClasses;

public static class StringTranslator
{
	private static readonly object sync = new object();
	private static string loaded;
	private static Dictionary<string, string> words = new Dictionary<string, string>();

	/// <summary>
	/// The chosen language's text for an English text, else the text itself.
	/// </summary>
	public static string Translate(string text)
	{
		string language = BaseSettings<LanguageSettings>.GetSettings().Language;
		lock (sync)
		{
			if (language != loaded)
			{
				words = new Dictionary<string, string>();
				string file = Path.Combine(Folders.Languages, language + ".txt");
				if (language != LanguageSettings.English && File.Exists(file))
				{
					foreach (string line in File.ReadAllLines(file))
					{
						int split = line.IndexOf('=');
						if (split > 0)
							words[line.Substring(0, split)] = line.Substring(split + 1);
					}
				}
				loaded = language;
			}
			string translation;
			return text != null && words.TryGetValue(text, out translation) ? translation : text;
		}
	}
}

namespace CommonLibrary.Forms
{
	/// <summary>
	/// Lists English and every translation file, and saves the one chosen with OK.
	/// </summary>
	public class LanguageForm : Form
	{
		private readonly ListBox lbLanguages = new ListBox();
		private readonly Button btnOk = new Button();

		public LanguageForm()
		{
			Text = "Language";
			ClientSize = new System.Drawing.Size(260, 220);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			MaximizeBox = MinimizeBox = false;

			lbLanguages.SetBounds(10, 10, 240, 165);
			lbLanguages.Items.Add(LanguageSettings.English);
			if (Directory.Exists(Folders.Languages))
			{
				foreach (string file in Directory.GetFiles(Folders.Languages, "*.txt"))
					lbLanguages.Items.Add(Path.GetFileNameWithoutExtension(file));
			}
			lbLanguages.SelectedItem = BaseSettings<LanguageSettings>.GetSettings().Language;
			if (lbLanguages.SelectedIndex < 0)
				lbLanguages.SelectedIndex = 0;
			lbLanguages.DoubleClick += (s, e) => btnOk.PerformClick();

			btnOk.Text = "OK";
			btnOk.SetBounds(175, 185, 75, 25);
			btnOk.Click += (s, e) =>
			{
				BaseSettings<LanguageSettings>.GetSettings().Language = (string)lbLanguages.SelectedItem;
				BaseSettings<LanguageSettings>.GetSettings().Save();
				DialogResult = DialogResult.OK;
			};
			AcceptButton = btnOk;
			Controls.Add(lbLanguages);
			Controls.Add(btnOk);
		}
	}
}
