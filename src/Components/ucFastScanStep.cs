/*
 * Scans every partition of the selected drive on a background worker and collects each deleted
 * file with a nonzero size into Items, along with per-category counts and byte totals. ShowStep
 * resets that state, then starts a 50 ms UI timer and the worker. The worker writes counters, the
 * current partition name and the current file system into fields. The timer reads those fields to
 * refresh the labels and passes the stop flag on to the file system being read. When the worker
 * ends, the step moves forward only if something was found with no stop and no error; otherwise it
 * goes back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FileRecovery.Classes;
using CommonLibrary.Components.Steps;

namespace FileRecovery.Components
{
    public partial class ucFastScanStep : ucStep
    {
        /// <summary>
        /// Scan results, rebuilt on each ShowStep. Items holds one entry per deleted file,
        /// Categories holds a count per preloaded category, and the two totals are byte sums.
        /// </summary>
        public List<ResultItem> Items;
        public Dictionary<string, int> Categories;
        public long TotalDeletedSize;
        public long TotalSize;
        private BackgroundWorker worker;
        /// <summary>
        /// Set by the Stop button or by disposal. The worker checks it after each entry and after
        /// each partition, and the timer copies it into the file system being read.
        /// </summary>
        private bool isCanceled;
        private Timer timer;
        /// <summary>
        /// These three fields are written by the worker and read by timer_Tick for display.
        /// currentFileSystem stays null until the first partition yields a file system.
        /// </summary>
        private String partitionNameScan = ""; 

        private long totalFiles;
        private FileSystem currentFileSystem;

        private String sScanDiskPartition = StringTranslator.Translate("Scan disk partition: {0}");
        private String sFoundElements = StringTranslator.Translate("Found entries: {0}");
        private String sTotalElements = StringTranslator.Translate("Total files: {0} [{1}]");
        private String sDeletedElements = StringTranslator.Translate("Deleted files: {0} [{1}]");
        private string sStopConfirmationTitle = StringTranslator.Translate("Confirmation");
        private string sStopConfirmationText = StringTranslator.Translate("Are you sure you want to stop progress?");
        
        public Drive selectedDrive { get; set; }

        public ucFastScanStep() : base()
        {
            InitializeComponent();

            lblProgress.Text = StringTranslator.Translate(lblProgress.Text);
            btnStop.Text = StringTranslator.Translate(btnStop.Text);

            // Disposal raises the stop flag so the worker leaves its loops, and stops the timer so
            // no further tick updates the labels.
            this.Disposed += new EventHandler(ucFastScanStep_Disposed);
            btnStop.Click += new EventHandler(btnStop_Click);
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(this, sStopConfirmationText, sStopConfirmationTitle, MessageBoxButtons.OKCancel) == DialogResult.OK) 
            {
                isCanceled = true;
                btnStop.Enabled = false;
            }
        }

        void ucFastScanStep_Disposed(object sender, EventArgs e)
        {
            isCanceled = true;
            if(timer != null) timer.Stop();
        }

        public override void ShowStep()
        {
            // Everything is reset here because the step can be shown again and the worker only
            // appends to these collections. Each category starts at zero, so the worker only has
            // to increment existing keys.
            Items = new List<ResultItem>();
            Categories = new Dictionary<string, int>();
            foreach (string key in Helper.ExtensionsHelper.GetCategories())
            {
                Categories.Add(key, 0);
            }
            TotalDeletedSize = 0;
            TotalSize = 0;
            totalFiles = 0;
            isCanceled = false;
            partitionNameScan = "";
            currentFileSystem = null;


            BtnsEnableChange(false, false);

            pbScan.Style = ProgressBarStyle.Marquee;
            btnStop.Enabled = true;

            // A new timer is created on each ShowStep and runs on the UI thread, so labels are
            // never touched from the worker.
            timer = new Timer();
            timer.Interval = 50;
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();

     
         
            worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
            worker.RunWorkerAsync();

            base.ShowStep();
        }

        void timer_Tick(object sender, EventArgs e)
        {
            lblScanPartition.Text = string.Format(sScanDiskPartition, partitionNameScan);
            lblEntriesCount.Text = string.Format(sFoundElements, currentFileSystem == null ? 0 : currentFileSystem.Files.Count);
            // The stop flag reaches the file system only through this tick, so a stop request
            // affects the partition being read at the next 50 ms tick.
            if (currentFileSystem != null) currentFileSystem.isCanceled = isCanceled;
            lblTotalElements.Text = string.Format(sTotalElements, totalFiles, Utils.SizeToStr(TotalSize));
            lblDeletedElements.Text = string.Format(sDeletedElements, Items.Count, Utils.SizeToStr(TotalDeletedSize));
        }

        void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Advance only when at least one deleted file was found, no partition failed to read
            // and the user did not stop. Otherwise go back, and show the error or the message only
            // when not canceled.
            if (e.Error == null && Items.Count > 0 && !isCanceled)
            {
                BtnsEnableChange(false, true);

                // Switches the marquee to a full bar and runs one last tick by hand, so the labels
                // show the final totals after the timer stops.
                pbScan.Style = ProgressBarStyle.Continuous;
                pbScan.Value = pbScan.Maximum;
                
                btnStop.Enabled = false;

                timer.Stop();
                timer_Tick(timer, null);
                this.StepBottomText = StringTranslator.Translate("Click Next to continue...");
                GetWizard().Next();
            }
            else
            {
                BtnsEnableChange(true, false);
                timer.Stop();
                if (!isCanceled)
                {
                    if (e.Error != null)
                        MessageBox.Show(this.FindForm(), e.Error.Message, StringTranslator.Translate("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    else
                        MessageBox.Show(this.FindForm(), StringTranslator.Translate("Could not find the deleted files or File System is not supported."));
                }
                GetWizard().Back();
            }
        }

        /// <summary>
        /// Builds the folder path of an entry by following ParentDirectoryID links through entries,
        /// prepending each parent's name and skipping the root; the entry's own name is left out.
        /// Example: file 40 sits in 30 "Docs", whose parent is 20 "Users", whose parent is 5, the
        /// root, whose parent is absent. The walk yields "Docs", then "Users\Docs", skips 5, stops,
        /// and returns "Users\Docs". An unknown reference gives an empty string.
        /// </summary>
        private  string GetPath(UInt64 reference, UInt64 rootid, Dictionary<UInt64, FileSystemElement> entries)
        {
            string reversePath="";
            if(entries.ContainsKey(reference))
            {
                FileSystemElement element = entries[reference]; 
                while (entries.ContainsKey(element.ParentDirectoryID))
                {
                    element = entries[element.ParentDirectoryID];
                    if(element.FileReference!=rootid)
                        reversePath = element.Name + (reversePath.Length > 0 ? @"\" : "") + reversePath;
                }
            }
            return reversePath;
        }

        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            foreach (PartitionDrive partition in selectedDrive.GetPartitions())
            {
                partitionNameScan = partition.Caption;
                FileSystem fileSystem = partition.GetFileSystem();
                // A drive that could not be opened gives no file system, so nothing is read there.
                if (fileSystem == null)
                    continue;
                currentFileSystem = fileSystem;

                Dictionary<UInt64, FileSystemElement> fsEntriesData = currentFileSystem.GetFiles(partition.Caption);

                // The Drive shown for each item is the first logical drive's name when there is
                // one, otherwise the partition's own name.
                string partitionName = partition.Name;
                foreach (LogicalDrive logicaldrive in partition.GetLogicalDrives())
                {
                    partitionName = logicaldrive.Name;
                    break;
                }
                foreach (FileSystemElement fileResult in fsEntriesData.Values)
                {
                    // Only files with a nonzero size count. TotalSize and totalFiles include both
                    // live and deleted files, while Items and TotalDeletedSize hold only deleted
                    // ones.
                    if (fileResult.IsFile && fileResult.Size > 0)
                    {
                        totalFiles++;
                        if (fileResult.IsDeleted)
                        {
                            ResultItem item = new ResultItem() { Element = fileResult, FileSystem = fileSystem, IsChecked = false, Path = GetPath(fileResult.FileReference,currentFileSystem.RootDirectoryID,fsEntriesData), Type = Helper.ExtensionsHelper.GetDescription(fileResult.Extension).Description, Drive = partitionName, Category = Helper.ExtensionsHelper.GetDescription(fileResult.Extension).Category };
                            Items.Add(item);
                            TotalDeletedSize += fileResult.Size;
                            // A category that was not preloaded in ShowStep is not counted, though
                            // the item still keeps that category.
                            if (Categories.ContainsKey(item.Category))
                            {
                                Categories[item.Category] = Categories[item.Category] + 1;
                            }
                        }
                        TotalSize += fileResult.Size;
                    }

                    // Stop is checked after each entry and again after each partition, so a stop
                    // keeps the items gathered so far.
                    if (isCanceled)
                        break;

                }
                if (isCanceled)
                    break;

            }

        }

    }
}
