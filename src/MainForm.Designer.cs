namespace FileRecovery
{
	partial class MainForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.SuspendLayout();
			// 
			// Wizard
			// 
			this.Wizard.HomeLinkColor = System.Drawing.Color.Gainsboro;
			this.Wizard.Size = new System.Drawing.Size(784, 562);
			this.Wizard.StepControlBackgroundImage = global::FileRecovery.Properties.Resources.bg_black;
			this.Wizard.StepControlsBorderColorLight = System.Drawing.Color.Black;
			this.Wizard.StepHeadBackgroundImage = global::FileRecovery.Properties.Resources.bg_black;
			this.Wizard.StepHeadColor = System.Drawing.Color.Black;
			this.Wizard.StepIcon = global::FileRecovery.Properties.Resources.app;
			this.Wizard.StepIconPosition = new System.Drawing.Point(15, 10);
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(784, 562);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(800, 600);
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "File Recovery";
			this.ResumeLayout(false);

		}

		#endregion



	}
}
