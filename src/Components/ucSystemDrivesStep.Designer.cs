namespace FileRecovery.Components {
	partial class ucSystemDrivesStep {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucSystemDrivesStep));
			this.tvDrives = new CommonLibrary.Components.ucBufferedTreeView();
			this.pgDriveInfo = new System.Windows.Forms.PropertyGrid();
			this.ilIcons = new System.Windows.Forms.ImageList(this.components);
			this.driveMap = new FileRecovery.Components.DriveMap.ucDriveMap();
			this.SuspendLayout();
			// 
			// tvDrives
			// 
			this.tvDrives.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tvDrives.Location = new System.Drawing.Point(13, 13);
			this.tvDrives.Name = "tvDrives";
			this.tvDrives.Size = new System.Drawing.Size(381, 435);
			this.tvDrives.TabIndex = 0;
			// 
			// pgDriveInfo
			// 
			this.pgDriveInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.pgDriveInfo.HelpVisible = false;
			this.pgDriveInfo.Location = new System.Drawing.Point(400, 67);
			this.pgDriveInfo.Name = "pgDriveInfo";
			this.pgDriveInfo.Size = new System.Drawing.Size(330, 381);
			this.pgDriveInfo.TabIndex = 1;
			this.pgDriveInfo.ToolbarVisible = false;
			// 
			// ilIcons
			// 
			this.ilIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilIcons.ImageStream")));
			this.ilIcons.TransparentColor = System.Drawing.Color.Transparent;
			this.ilIcons.Images.SetKeyName(0, "data.png");
			this.ilIcons.Images.SetKeyName(1, "diskdrive.png");
			this.ilIcons.Images.SetKeyName(2, "database_yellow.png");
			this.ilIcons.Images.SetKeyName(3, "css_error.png");
			this.ilIcons.Images.SetKeyName(4, "Flash Disk_16x16.png");
			this.ilIcons.Images.SetKeyName(5, "earth_network.png");
			// 
			// driveMap
			// 
			this.driveMap.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.driveMap.Location = new System.Drawing.Point(400, 13);
			this.driveMap.Name = "driveMap";
			this.driveMap.SelectedElement = null;
			this.driveMap.Size = new System.Drawing.Size(330, 48);
			this.driveMap.TabIndex = 2;
			// 
			// ucSystemDrivesStep
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.driveMap);
			this.Controls.Add(this.pgDriveInfo);
			this.Controls.Add(this.tvDrives);
			this.Name = "ucSystemDrivesStep";
			this.Size = new System.Drawing.Size(743, 456);
			this.ResumeLayout(false);

		}

		#endregion

		private CommonLibrary.Components.ucBufferedTreeView tvDrives;
		private System.Windows.Forms.PropertyGrid pgDriveInfo;
		private System.Windows.Forms.ImageList ilIcons;
		private FileRecovery.Components.DriveMap.ucDriveMap driveMap;
	}
}
