/*
 * Lists the machine's drives as a tree of physical drives, their partitions and each partition's
 * logical drives, and lets the user pick one to scan. Init rebuilds the tree, from the
 * constructor, the Refresh menu item and F5. Selecting a node shows its tag in the property grid
 * and stores it in the drive map and SelectedDrive, which MainForm passes on when Next is pressed.
 * The Next button is reached through the enclosing wizard, which may be absent.
 */
#region

using System;
using System.Drawing;
using System.Windows.Forms;
using CommonLibrary;
using CommonLibrary.Classes;
using CommonLibrary.Components;
using CommonLibrary.Components.Steps;
using FileRecovery.Classes;
using FileRecovery.Enums;

#endregion

namespace FileRecovery.Components {
	public partial class ucSystemDrivesStep:ucStep {
		public Drive SelectedDrive { get; set; }

		public ucSystemDrivesStep() {
			InitializeComponent();

			var cm = new ContextMenu();
			var mi = cm.MenuItems.Add(StringTranslator.Translate("Refresh (F5)"));
			mi.Click += (o, e) => Init();
			tvDrives.ContextMenu = cm;

			tvDrives.FullRowSelect = true;
			tvDrives.AfterSelect += tvDrives_AfterSelect;
			tvDrives.ImageList = ilIcons;
			tvDrives.HideSelection = false;
			tvDrives.KeyUp += tvDrives_KeyUp;
			Init();
		}


		/// <summary>
		/// The constructor's Init runs before the step is in a wizard, so Next is turned off here
		/// when it found no drives.
		/// </summary>
		public override void ShowStep() {
			if(tvDrives.Nodes.Count == 0)
				BtnsEnableChange(true , false);
			base.ShowStep();
		}


		private void tvDrives_KeyUp(object sender , KeyEventArgs e) {
			if(e.KeyCode == Keys.F5)
				Init();
		}


		private void tvDrives_AfterSelect(object sender , TreeViewEventArgs e) {
			pgDriveInfo.SelectedObject = e.Node.Tag;
			// The node tag can be a physical, partition or logical drive object; the 'as' cast
			// leaves SelectedDrive null for any tag that is not a Drive.
			driveMap.SelectedElement = SelectedDrive = e.Node.Tag as Drive;
			ucWizard wiz = GetWizard();
			if(wiz != null)
				wiz.wizardControl.btnNext.Enabled = !(e.Node == null);
		}


		/// <summary>
		/// Clears and refills the tree on each call, so a refresh drops all earlier nodes and the
		/// previous selection.
		/// </summary>
		public void Init() {
			tvDrives.Nodes.Clear();
			var searcher = new PhysicalDriveSearcher();
			foreach(PhysicalDrive p in searcher.PhisicalDrives) {
				// The label is the caption, or the name when the caption is blank after trimming,
				// followed by the size in brackets.
				var node_p = new TreeNode(string.Format("{0} ({1})" , string.IsNullOrEmpty(p.Caption.Trim()) ? p.Name : p.Caption , Utils.SizeToStr((long)p.Size)));
				node_p.Tag = p;
				node_p.ImageIndex = 1;
				node_p.SelectedImageIndex = node_p.ImageIndex;
				tvDrives.Nodes.Add(node_p);

				foreach(PartitionDrive pd in p.GetPartitionDrives()) {
					var node_pd = new TreeNode(string.Format("{0} ({1})" , string.IsNullOrEmpty(pd.Caption.Trim()) ? pd.Name : pd.Caption , Utils.SizeToStr((long)pd.Size)));
					node_pd.Tag = pd;
					node_pd.ImageIndex = 0;
					node_pd.SelectedImageIndex = node_pd.ImageIndex;
					node_p.Nodes.Add(node_pd);

					foreach(LogicalDrive d in pd.GetLogicalDrives()) {
						// An empty volume name still keeps the separating space, so the label
						// shows two spaces before the size bracket.
						var node_d = new TreeNode(string.Format("{0} {1} ({2})" ,
						                                        string.IsNullOrEmpty(d.Caption.Trim()) ? d.Name : d.Caption ,
						                                        string.IsNullOrEmpty(d.VolumeName.Trim()) ? "" : d.VolumeName ,
						                                        Utils.SizeToStr((long)d.Size)));
						node_d.Tag = d;
						// Index follows ilIcons order: 2 for Unknown, 3 for no root directory, 4
						// for removable, 5 for network, and 1 (diskdrive) for local disks and
						// every other type, compact disc and RAM disk included.
						switch(d.LocalDriveType) {
							case DriveType.Unknown:
								node_d.ImageIndex = 2;
								node_d.SelectedImageIndex = node_d.ImageIndex;
								break;
							case DriveType.No_Root_Directory:
								node_d.ImageIndex = 3;
								node_d.SelectedImageIndex = node_d.ImageIndex;
								break;
							case DriveType.Removable_Disk:
								node_d.ImageIndex = 4;
								node_d.SelectedImageIndex = node_d.ImageIndex;
								break;
							case DriveType.Local_Disk:
								node_d.ImageIndex = 1;
								node_d.SelectedImageIndex = node_d.ImageIndex;
								break;
							case DriveType.Network_Drive:
								node_d.ImageIndex = 5;
								node_d.SelectedImageIndex = node_d.ImageIndex;
								break;
							default:
								node_d.ImageIndex = 1;
								node_d.SelectedImageIndex = node_d.ImageIndex;
								break;
						}
						node_d.SelectedImageIndex = node_d.ImageIndex;
						node_pd.Nodes.Add(node_d);
					}
				}
			}

			if(tvDrives.Nodes.Count > 0) {
				tvDrives.ExpandAll();
				tvDrives.SelectedNode = tvDrives.Nodes[0];
			}
			else {
				// With no drives, Next is disabled only if the step already sits in a wizard;
				// ShowStep covers the case where it does not.
				ucWizard wiz = GetWizard();
				if(wiz != null)
					wiz.wizardControl.btnNext.Enabled = false;
			}
		}
	}
}
