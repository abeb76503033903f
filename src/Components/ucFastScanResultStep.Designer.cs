using CommonLibrary.Components;
using System.ComponentModel;
using System.Windows.Forms;

namespace FileRecovery.Components
{
	partial class ucFastScanResultStep
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucFastScanResultStep));
			this.lvSubElements = new CommonLibrary.Components.ucBuferedListView();
			this.clmName = new System.Windows.Forms.ColumnHeader();
			this.clmDrive = new System.Windows.Forms.ColumnHeader();
			this.clmPath = new System.Windows.Forms.ColumnHeader();
			this.clmType = new System.Windows.Forms.ColumnHeader();
			this.clmSize = new System.Windows.Forms.ColumnHeader();
			this.clmLastModify = new System.Windows.Forms.ColumnHeader();
			this.imagesCheckboxes = new System.Windows.Forms.ImageList(this.components);
			this.pnlStatistic = new CommonLibrary.Components.ucBufferedPanel();
			this.lblChecked = new System.Windows.Forms.Label();
			this.lblTotalDeleted = new System.Windows.Forms.Label();
			this.llResetCheckStats = new CommonLibrary.Components.ucLinkLabel();
			this.pnlFilter = new CommonLibrary.Components.ucBufferedPanel();
			this.tvFilter = new CommonLibrary.Components.ucBufferedTreeView();
			this.imagesFileTypes = new System.Windows.Forms.ImageList(this.components);
			this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.btnToolCheckAll = new System.Windows.Forms.ToolStripButton();
			this.btnToolUncheckAll = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
			this.pnlStatistic.SuspendLayout();
			this.pnlFilter.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// lvSubElements
			// 
			this.lvSubElements.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lvSubElements.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.clmName,
            this.clmDrive,
            this.clmPath,
            this.clmType,
            this.clmSize,
            this.clmLastModify});
			this.lvSubElements.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvSubElements.FullRowSelect = true;
			this.lvSubElements.GridLines = true;
			this.lvSubElements.HideSelection = false;
			this.lvSubElements.Location = new System.Drawing.Point(199, 59);
			this.lvSubElements.Name = "lvSubElements";
			this.lvSubElements.ShowItemToolTips = true;
			this.lvSubElements.Size = new System.Drawing.Size(515, 372);
			this.lvSubElements.StateImageList = this.imagesCheckboxes;
			this.lvSubElements.TabIndex = 2;
			this.lvSubElements.UseCompatibleStateImageBehavior = false;
			this.lvSubElements.View = System.Windows.Forms.View.Details;
			this.lvSubElements.VirtualMode = true;
			// 
			// clmName
			// 
			this.clmName.Text = "Name";
			this.clmName.Width = 179;
			// 
			// clmDrive
			// 
			this.clmDrive.Text = "Drive";
			// 
			// clmPath
			// 
			this.clmPath.Text = "Path";
			this.clmPath.Width = 120;
			// 
			// clmType
			// 
			this.clmType.Text = "Type";
			this.clmType.Width = 100;
			// 
			// clmSize
			// 
			this.clmSize.Text = "Size";
			this.clmSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.clmSize.Width = 105;
			// 
			// clmLastModify
			// 
			this.clmLastModify.Text = "Last Modify";
			this.clmLastModify.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.clmLastModify.Width = 120;
			// 
			// imagesCheckboxes
			// 
			this.imagesCheckboxes.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imagesCheckboxes.ImageStream")));
			this.imagesCheckboxes.TransparentColor = System.Drawing.Color.Transparent;
			this.imagesCheckboxes.Images.SetKeyName(0, "check.bmp");
			this.imagesCheckboxes.Images.SetKeyName(1, "uncheck.bmp");
			// 
			// pnlStatistic
			// 
			this.pnlStatistic.BackgroundImage = global::FileRecovery.Properties.Resources.bg_black;
			this.pnlStatistic.Controls.Add(this.lblChecked);
			this.pnlStatistic.Controls.Add(this.lblTotalDeleted);
			this.pnlStatistic.Controls.Add(this.llResetCheckStats);
			this.pnlStatistic.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlStatistic.Location = new System.Drawing.Point(199, 10);
			this.pnlStatistic.Name = "pnlStatistic";
			this.pnlStatistic.Padding = new System.Windows.Forms.Padding(5);
			this.pnlStatistic.Size = new System.Drawing.Size(515, 24);
			this.pnlStatistic.TabIndex = 3;
			// 
			// lblChecked
			// 
			this.lblChecked.AutoSize = true;
			this.lblChecked.BackColor = System.Drawing.Color.Transparent;
			this.lblChecked.Dock = System.Windows.Forms.DockStyle.Left;
			this.lblChecked.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblChecked.ForeColor = System.Drawing.Color.White;
			this.lblChecked.Location = new System.Drawing.Point(15, 5);
			this.lblChecked.Name = "lblChecked";
			this.lblChecked.Size = new System.Drawing.Size(11, 13);
			this.lblChecked.TabIndex = 3;
			this.lblChecked.Text = "-";
			// 
			// lblTotalDeleted
			// 
			this.lblTotalDeleted.AutoSize = true;
			this.lblTotalDeleted.BackColor = System.Drawing.Color.Transparent;
			this.lblTotalDeleted.Dock = System.Windows.Forms.DockStyle.Left;
			this.lblTotalDeleted.ForeColor = System.Drawing.Color.White;
			this.lblTotalDeleted.Location = new System.Drawing.Point(5, 5);
			this.lblTotalDeleted.Name = "lblTotalDeleted";
			this.lblTotalDeleted.Size = new System.Drawing.Size(10, 13);
			this.lblTotalDeleted.TabIndex = 0;
			this.lblTotalDeleted.Text = "-";
			// 
			// llResetCheckStats
			// 
			this.llResetCheckStats.AutoSize = true;
			this.llResetCheckStats.BackColor = System.Drawing.Color.Transparent;
			this.llResetCheckStats.Dock = System.Windows.Forms.DockStyle.Right;
			this.llResetCheckStats.ForeColor = System.Drawing.Color.Orange;
			this.llResetCheckStats.Location = new System.Drawing.Point(404, 5);
			this.llResetCheckStats.Name = "llResetCheckStats";
			this.llResetCheckStats.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
			this.llResetCheckStats.Size = new System.Drawing.Size(106, 13);
			this.llResetCheckStats.TabIndex = 2;
			this.llResetCheckStats.Text = "Reset checkboxes";
			this.llResetCheckStats.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.llResetCheckStats.Url = null;
			// 
			// pnlFilter
			// 
			this.pnlFilter.BackColor = System.Drawing.Color.Silver;
			this.pnlFilter.Controls.Add(this.tvFilter);
			this.pnlFilter.Dock = System.Windows.Forms.DockStyle.Left;
			this.pnlFilter.Location = new System.Drawing.Point(10, 10);
			this.pnlFilter.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.pnlFilter.Name = "pnlFilter";
			this.pnlFilter.Padding = new System.Windows.Forms.Padding(0, 15, 5, 15);
			this.pnlFilter.Size = new System.Drawing.Size(189, 421);
			this.pnlFilter.TabIndex = 4;
			// 
			// tvFilter
			// 
			this.tvFilter.BackColor = System.Drawing.Color.Silver;
			this.tvFilter.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tvFilter.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tvFilter.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tvFilter.FullRowSelect = true;
			this.tvFilter.HideSelection = false;
			this.tvFilter.ImageIndex = 0;
			this.tvFilter.ImageList = this.imagesFileTypes;
			this.tvFilter.Location = new System.Drawing.Point(0, 15);
			this.tvFilter.Name = "tvFilter";
			this.tvFilter.SelectedImageIndex = 0;
			this.tvFilter.Size = new System.Drawing.Size(184, 391);
			this.tvFilter.TabIndex = 0;
			// 
			// imagesFileTypes
			// 
			this.imagesFileTypes.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imagesFileTypes.ImageStream")));
			this.imagesFileTypes.TransparentColor = System.Drawing.Color.Transparent;
			this.imagesFileTypes.Images.SetKeyName(0, "folder_closed_16x16.ico");
			// 
			// toolStripButton2
			// 
			this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButton2.Name = "toolStripButton2";
			this.toolStripButton2.Size = new System.Drawing.Size(90, 22);
			this.toolStripButton2.Text = "Uncheck All";
			// 
			// toolStrip1
			// 
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnToolCheckAll,
            this.btnToolUncheckAll});
			this.toolStrip1.Location = new System.Drawing.Point(199, 34);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
			this.toolStrip1.Size = new System.Drawing.Size(515, 25);
			this.toolStrip1.TabIndex = 5;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// btnToolCheckAll
			// 
			this.btnToolCheckAll.Image = global::FileRecovery.Properties.Resources.check;
			this.btnToolCheckAll.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.btnToolCheckAll.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnToolCheckAll.Name = "btnToolCheckAll";
			this.btnToolCheckAll.Size = new System.Drawing.Size(98, 22);
			this.btnToolCheckAll.Text = "Check all Files";
			this.btnToolCheckAll.Click += new System.EventHandler(this.btnToolCheckAll_Click);
			// 
			// btnToolUncheckAll
			// 
			this.btnToolUncheckAll.Image = global::FileRecovery.Properties.Resources.uncheck;
			this.btnToolUncheckAll.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.btnToolUncheckAll.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnToolUncheckAll.Name = "btnToolUncheckAll";
			this.btnToolUncheckAll.Size = new System.Drawing.Size(111, 22);
			this.btnToolUncheckAll.Text = "Uncheck all Files";
			this.btnToolUncheckAll.Click += new System.EventHandler(this.btnToolUncheckAll_Click);
			// 
			// toolStripButton1
			// 
			this.toolStripButton1.Image = global::FileRecovery.Properties.Resources.document_ok;
			this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButton1.Name = "toolStripButton1";
			this.toolStripButton1.Size = new System.Drawing.Size(77, 22);
			this.toolStripButton1.Text = "Check All";
			// 
			// ucFastScanResultStep
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lvSubElements);
			this.Controls.Add(this.toolStrip1);
			this.Controls.Add(this.pnlStatistic);
			this.Controls.Add(this.pnlFilter);
			this.Name = "ucFastScanResultStep";
			this.Size = new System.Drawing.Size(724, 436);
			this.pnlStatistic.ResumeLayout(false);
			this.pnlStatistic.PerformLayout();
			this.pnlFilter.ResumeLayout(false);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private ucBuferedListView lvSubElements;
		private ColumnHeader clmName;
		private ColumnHeader clmSize;
		private ucBufferedPanel pnlStatistic;
		private Label lblTotalDeleted;
        private ColumnHeader clmLastModify;
        private ImageList imagesCheckboxes;
        private ToolStripButton toolStripButton1;
        private ToolStripButton toolStripButton2;
        private ucLinkLabel llResetCheckStats;
        private ColumnHeader clmPath;
        private Label lblChecked;
        private ColumnHeader clmType;
        private ColumnHeader clmDrive;
        private ucBufferedPanel pnlFilter;
        private ucBufferedTreeView tvFilter;
        private ImageList imagesFileTypes;
        private ToolStrip toolStrip1;
        private ToolStripButton btnToolCheckAll;
        private ToolStripButton btnToolUncheckAll;
	}
}
