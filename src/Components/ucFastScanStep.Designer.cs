namespace FileRecovery.Components
{
    partial class ucFastScanStep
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

        private void InitializeComponent()
        {
            this.pbScan = new System.Windows.Forms.ProgressBar();
            this.lblProgress = new System.Windows.Forms.Label();
            this.lblEntriesCount = new System.Windows.Forms.Label();
            this.lblScanPartition = new System.Windows.Forms.Label();
            this.lblTotalElements = new System.Windows.Forms.Label();
            this.lblDeletedElements = new System.Windows.Forms.Label();
            this.btnStop = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pbScan
            // 
            this.pbScan.Location = new System.Drawing.Point(107, 66);
            this.pbScan.Name = "pbScan";
            this.pbScan.Size = new System.Drawing.Size(339, 23);
            this.pbScan.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.pbScan.TabIndex = 0;
            // 
            // lblProgress
            // 
            this.lblProgress.AutoSize = true;
            this.lblProgress.Location = new System.Drawing.Point(104, 50);
            this.lblProgress.Name = "lblProgress";
            this.lblProgress.Size = new System.Drawing.Size(75, 13);
            this.lblProgress.TabIndex = 1;
            this.lblProgress.Text = "Scan progress";
            // 
            // lblEntriesCount
            // 
            this.lblEntriesCount.AutoSize = true;
            this.lblEntriesCount.Location = new System.Drawing.Point(104, 115);
            this.lblEntriesCount.Name = "lblEntriesCount";
            this.lblEntriesCount.Size = new System.Drawing.Size(85, 13);
            this.lblEntriesCount.TabIndex = 2;
            this.lblEntriesCount.Text = "Found elements:";
            // 
            // lblScanPartition
            // 
            this.lblScanPartition.AutoSize = true;
            this.lblScanPartition.Location = new System.Drawing.Point(104, 102);
            this.lblScanPartition.Name = "lblScanPartition";
            this.lblScanPartition.Size = new System.Drawing.Size(75, 13);
            this.lblScanPartition.TabIndex = 4;
            this.lblScanPartition.Text = "Scan partition:";
            // 
            // lblTotalElements
            // 
            this.lblTotalElements.AutoSize = true;
            this.lblTotalElements.Location = new System.Drawing.Point(104, 128);
            this.lblTotalElements.Name = "lblTotalElements";
            this.lblTotalElements.Size = new System.Drawing.Size(79, 13);
            this.lblTotalElements.TabIndex = 5;
            this.lblTotalElements.Text = "Total elements:";
            // 
            // lblDeletedElements
            // 
            this.lblDeletedElements.AutoSize = true;
            this.lblDeletedElements.Location = new System.Drawing.Point(104, 141);
            this.lblDeletedElements.Name = "lblDeletedElements";
            this.lblDeletedElements.Size = new System.Drawing.Size(92, 13);
            this.lblDeletedElements.TabIndex = 7;
            this.lblDeletedElements.Text = "Deleted elements:";
            // 
            // btnStop
            // 
            this.btnStop.Image = global::FileRecovery.Properties.Resources.media_stop_red;
            this.btnStop.Location = new System.Drawing.Point(452, 66);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(75, 23);
            this.btnStop.TabIndex = 6;
            this.btnStop.Text = "&Stop";
            this.btnStop.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnStop.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnStop.UseVisualStyleBackColor = true;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::FileRecovery.Properties.Resources.data_view;
            this.pictureBox1.Location = new System.Drawing.Point(50, 50);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(48, 48);
            this.pictureBox1.TabIndex = 3;
            this.pictureBox1.TabStop = false;
            // 
            // ucFastScanStep
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblDeletedElements);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.lblTotalElements);
            this.Controls.Add(this.lblScanPartition);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.lblEntriesCount);
            this.Controls.Add(this.lblProgress);
            this.Controls.Add(this.pbScan);
            this.Name = "ucFastScanStep";
            this.Size = new System.Drawing.Size(591, 509);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ProgressBar pbScan;
        private System.Windows.Forms.Label lblProgress;
        private System.Windows.Forms.Label lblEntriesCount;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label lblScanPartition;
        private System.Windows.Forms.Label lblTotalElements;
        private System.Windows.Forms.Button btnStop;
        private System.Windows.Forms.Label lblDeletedElements;
    }
}
