/*
 * Writes each checked scan result into a target folder on a background worker, while a 50 ms UI
 * timer shows the file count, the current file and the bytes written. Items and TargetFolder must
 * be set before ShowStep, which sizes the progress bar from Items and starts the worker. The
 * worker can recreate each item's folder path and picks a file name that does not overwrite an
 * existing file. Stopping sets a shared flag that the worker checks per item. The flag is also
 * pushed into the file systems, so a file being written can be interrupted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FileRecovery.Classes;
using CommonLibrary.Classes;
using CommonLibrary.Components.Steps;

namespace FileRecovery.Components
{
    public partial class ucRecoveryStep : ucStep
    {
        BackgroundWorker worker;
        public List<ResultItem> Items { get; set; }
        public Boolean KeepFolderStructure { get; set; }
        public String TargetFolder { get; set; }
        private ResultItem currentItem;
        Timer timer;

        int recoveredFiles;
        bool isCanceled;

        private string sStopConfirmationTitle = StringTranslator.Translate("Confirmation");
        private string sStopConfirmationText = StringTranslator.Translate("Are you sure you want to stop progress?");

        public ucRecoveryStep()
            : base()
        {
            KeepFolderStructure = false;
            TargetFolder = String.Empty;
            isCanceled = false;
            InitializeComponent();

            btnStop.Text = StringTranslator.Translate(btnStop.Text);
            btnStop.Click += new EventHandler(btnStop_Click);

            // The timer is created once here, started on each ShowStep and stopped when the worker
            // completes.
            timer = new Timer();
            timer.Interval = 50;
            timer.Tick += new EventHandler(timer_Tick);
        }
        private void btnStop_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(this, sStopConfirmationText, sStopConfirmationTitle, MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                isCanceled = true;
                // Setting the flag on the current item's file system lets the recovery in progress
                // be interrupted, rather than only skipping the next item.
                if (currentItem != null)
                {
                    currentItem.FileSystem.isCanceled = true;
                }
                btnStop.Enabled = false;
            }
        }

        void timer_Tick(object sender, EventArgs e)
        {
            if (Items != null)
            {
                lblTotalFiles.Text =
                    String.Format("Total files: {0} of {1}",
                    recoveredFiles,
                    Items.Count);
                // recoveredFiles rises at most once per item, so it never exceeds Items.Count,
                // which ShowStep set as the bar maximum.
                pbProgress.Value = recoveredFiles;
            }
            if (currentItem != null)
            {
                lblCurrentFile.Text =
                    String.Format("Current File: {0}",
                    currentItem.Element.Name
                    );
                // Shows the bytes written so far for the current file, both formatted and raw,
                // against the file's full size.
                lblSize.Text =
                    String.Format("Size: {0} ({1}) of {2}",
                    Utils.SizeToStr(currentItem.FileSystem.RecoveredProgress),
                     currentItem.FileSystem.RecoveredProgress,
                    Utils.SizeToStr(currentItem.Element.Size)
                    );
                lblPath.Text =
                    String.Format("Path: {0}",TargetFolder+(KeepFolderStructure ? System.IO.Path.DirectorySeparatorChar+currentItem.Path : ""));
            }
        }

        public override void ShowStep()
        {
            BtnsEnableChange(false, false);
            base.ShowStep();

            pbProgress.Maximum = Items.Count;
            pbProgress.Value = 0;
            recoveredFiles = 0;
           

            TargetFolder = StringRemovePathSeparator.RemoveLastPathSeparator(TargetFolder);
            timer.Start();
            worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Moves on whether the run finished, was stopped or hit trial expiry; a run that failed
        /// shows its error and goes back to the target folder. The manual tick shows the last
        /// counts.
        /// </summary>
        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            BtnsEnableChange(false, true);
            timer.Stop();
            timer_Tick(null, null);
            if (e.Error != null)
            {
                MessageBox.Show(this.FindForm(), e.Error.Message, StringTranslator.Translate("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                GetWizard().Back();
                return;
            }
            GetWizard().Next();
        }

        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            foreach (ResultItem item in Items)
            {
                // An item is written only if it is checked, no stop has been requested, and its
                // first sector lies inside the file system. Example: sector 2000 with 512 bytes
                // per sector starts at byte 1,024,000, which must be below Length.
                if (item.IsChecked && (item.Element.FirstFileSector * item.FileSystem.BytesPerSector) < (UInt64)item.FileSystem.Length && !isCanceled)
                {
                    currentItem = item;
                    String dir = TargetFolder;
                    if (KeepFolderStructure)
                    {
                        // If the folder cannot be checked or created, dir stays the target folder
                        // and the file is written there without its path.
                        try
                        {
                            if (!System.IO.Directory.Exists(dir + System.IO.Path.DirectorySeparatorChar + item.Path))
                            {
                                System.IO.Directory.CreateDirectory(dir + System.IO.Path.DirectorySeparatorChar + item.Path);
                            }
                            dir = dir + System.IO.Path.DirectorySeparatorChar + item.Path;
                        }
                        catch
                        {
                        }
                    }
                    String name = StringPathInvalidCharsRemove.PathInvalidCharsRemove(item.Element.Name);
                    String tmp = name;
                    int c = 1;
                    // Adds a counter prefix until the name is free. If report.doc and
                    // (1)_report.doc already exist, the file becomes (2)_report.doc.
                    while (System.IO.File.Exists(dir + System.IO.Path.DirectorySeparatorChar + tmp))
                    {
                        tmp = String.Format("({0})_{1}", c, name);
                        c++;
                    }
                
                    name = tmp;
                    String fileName = dir + System.IO.Path.DirectorySeparatorChar + name;
                    item.FileSystem.RecoverFile(item.Element, fileName);
                    // The file is counted as soon as RecoverFile returns, without checking whether
                    // the stop flag was raised during the call.
                    recoveredFiles++;

                    if (isCanceled == false)
                    {
                        // The trial check runs after each written file; when it reports expiry, it
                        // ends the loop the same way a stop does.
                        isCanceled = Limitation.GetInstance().TrialExpired(Properties.Resources.app, 0);
                    }
                }
                // The flag is copied to the file system of every item visited, checked or not, so
                // a false value also clears a flag left set on it earlier.
                item.FileSystem.isCanceled = isCanceled;
                if (isCanceled)
                    break;
            }

        }
    }
}
