// Stand-in for the maker's CommonLibrary (not to be had): the wizard's common steps (welcome,
// registration, target folder, finish).
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CommonLibrary.BaseClasses;
using CommonLibrary.Classes;

namespace CommonLibrary.Components.Steps
{
	public class ucWelcomeStep : ucStep
	{
		public ucWelcomeStep()
		{
			StepTitle = string.Format(StringTranslator.Translate("Welcome to {0}"), Application.ProductName);
			StepTitleDescription = StringTranslator.Translate("This wizard will guide you through the recovery");
			StepBottomText = StringTranslator.Translate("Click Next to continue...");
			Controls.Add(new Label
			{
				Text = StringTranslator.Translate("The wizard searches a drive for deleted files and copies the files you choose to a folder.\n\nClick Next to continue."),
				Bounds = new Rectangle(50, 50, 600, 120),
			});
		}
	}

	/// <summary>
	/// Says that the copy is unregistered, what the trial allows and the price. It takes no key.
	/// </summary>
	public class ucRegistrationStep : ucStep
	{
		private readonly Label lblText = new Label { Bounds = new Rectangle(50, 50, 600, 120) };

		public ucRegistrationStep()
		{
			StepTitle = StringTranslator.Translate("Registration");
			StepTitleDescription = StringTranslator.Translate("This copy is not registered");
			StepBottomText = StringTranslator.Translate("Click Next to continue...");
			Controls.Add(lblText);
		}

		public override void ShowStep()
		{
			lblText.Text = string.Format(StringTranslator.Translate("This copy of {0} is unregistered.\n\nThe trial version recovers only {1} files.\n\nThe full version costs {2}."),
				Application.ProductName, Limitation.GetInstance().fc, ProgrammResourse._ProgrammResourse.ProgrammPrice);
			base.ShowStep();
		}
	}

	/// <summary>
	/// The folder that recovered files go to and whether they keep their folders; both are saved
	/// in TargetFolderSettings on Next, before any other BeforeStepChange handler runs.
	/// </summary>
	public class ucTargetFolderStep : ucStep
	{
		public Label lblHint = new Label();
		public ucBufferedPanel ucBufferedPanel2 = new ucBufferedPanel();
		private readonly TextBox txtFolder = new TextBox();
		private readonly Button btnBrowse = new Button();
		private readonly CheckBox chkKeepFolderStructure = new CheckBox();
		private readonly bool showNewFolderButton;

		public ucTargetFolderStep(bool showNewFolderButton, bool showKeepFolderStructure)
		{
			this.showNewFolderButton = showNewFolderButton;
			StepBottomText = StringTranslator.Translate("Select the folder and click Next to continue...");
			Controls.Add(new Label { Text = StringTranslator.Translate("Target folder:"), Bounds = new Rectangle(50, 30, 500, 18) });
			txtFolder.SetBounds(50, 50, 500, 22);
			txtFolder.TextChanged += (s, e) => BtnsEnableChange(true, txtFolder.Text.Trim().Length > 0);
			btnBrowse.Text = StringTranslator.Translate("Browse...");
			btnBrowse.SetBounds(560, 49, 85, 24);
			btnBrowse.Click += btnBrowse_Click;
			chkKeepFolderStructure.Text = StringTranslator.Translate("Keep the folder structure");
			chkKeepFolderStructure.SetBounds(50, 82, 500, 22);
			chkKeepFolderStructure.Visible = showKeepFolderStructure;
			ucBufferedPanel2.SetBounds(50, 120, 595, 60);
			ucBufferedPanel2.Padding = new Padding(8);
			lblHint.Dock = DockStyle.Fill;
			ucBufferedPanel2.Controls.Add(lblHint);
			Controls.AddRange(new Control[] { txtFolder, btnBrowse, chkKeepFolderStructure, ucBufferedPanel2 });
			BeforeStepChange += ucTargetFolderStep_BeforeStepChange;
		}

		public override void ShowStep()
		{
			txtFolder.Text = BaseSettings<TargetFolderSettings>.GetSettings().TargetFolder;
			chkKeepFolderStructure.Checked = BaseSettings<TargetFolderSettings>.GetSettings().KeepTheFolderStructure;
			BtnsEnableChange(true, txtFolder.Text.Trim().Length > 0);
			base.ShowStep();
		}

		private void btnBrowse_Click(object sender, EventArgs e)
		{
			using (var dialog = new FolderBrowserDialog())
			{
				dialog.ShowNewFolderButton = showNewFolderButton;
				dialog.SelectedPath = txtFolder.Text;
				if (dialog.ShowDialog(this) == DialogResult.OK)
					txtFolder.Text = dialog.SelectedPath;
			}
		}

		/// <summary>
		/// An empty folder is refused; a missing one is made.
		/// </summary>
		private void ucTargetFolderStep_BeforeStepChange(ucStep step, bool next, ref bool cancel)
		{
			if (!next)
				return;
			string folder = txtFolder.Text.Trim();
			try
			{
				Directory.CreateDirectory(folder);
			}
			catch (Exception ex)
			{
				MessageBox.Show(FindForm(), ex.Message, StringTranslator.Translate("Target folder"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				cancel = true;
				return;
			}
			var settings = BaseSettings<TargetFolderSettings>.GetSettings();
			settings.TargetFolder = folder;
			settings.KeepTheFolderStructure = chkKeepFolderStructure.Checked;
			settings.Save();
		}
	}

	public class ucFinishStep : ucStep
	{
		private readonly Label lblTargetFolder = new Label { Bounds = new Rectangle(50, 70, 600, 18) };
		private readonly ucLinkLabel llStartOver = new ucLinkLabel { Bounds = new Rectangle(50, 110, 600, 18) };

		/// <summary>
		/// Raised by the "start over" link.
		/// </summary>
		public event EventHandler ReInitApp;

		public string TargetFolder
		{
			get { return lblTargetFolder.Text; }
			set { lblTargetFolder.Text = value; }
		}

		public ucFinishStep()
		{
			StepTitleDescription = StringTranslator.Translate("The recovered files are in the target folder");
			StepBottomText = StringTranslator.Translate("Click Next to close the wizard");
			Controls.Add(new Label { Text = StringTranslator.Translate("The recovered files were saved to:"), Bounds = new Rectangle(50, 50, 600, 18) });
			llStartOver.Text = StringTranslator.Translate("Start over: recover files again");
			llStartOver.Click += (s, e) => ReInitApp?.Invoke(this, EventArgs.Empty);
			Controls.Add(lblTargetFolder);
			Controls.Add(llStartOver);
		}

		public override void ShowStep()
		{
			BtnsEnableChange(false, true);
			base.ShowStep();
		}
	}
}
