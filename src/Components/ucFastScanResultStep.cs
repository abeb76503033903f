/*
 * Shows the results of a fast scan as a virtual list of file entries, with a category tree filter
 * and check marks. ShowStep builds the tree from Categories and selects its root. The tree's
 * AfterSelect handler then points FilteredItems either at Items or at a new list holding one
 * category's items, and the list view pulls rows from FilteredItems by index. Checking goes
 * through SetCheckState, which keeps checkedCount and checkedSize in step with each item's
 * IsChecked flag, and UpdateStat shows those totals and redraws the list. Items, Categories and
 * TotalSize are public fields that ShowStep reads, so they must be set before it runs.
 */
using CommonLibrary.Components.Steps;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using FileRecovery.Classes;
using Helper;
using CommonLibrary.Components;
using System.Drawing;

namespace FileRecovery.Components
{
	public partial class ucFastScanResultStep : ucStep
	{
        /// <summary>
        /// Maps a category name to its item count. Each entry becomes one child node of the filter
        /// tree, and its key becomes that node's Tag, which is compared with ResultItem.Category.
        /// </summary>
        public Dictionary<string, int> Categories;
        /// <summary>
        /// The list the virtual list view reads from by row index. It is either the same object as
        /// Items (root node selected) or a separate per-category list, so sorting it while the root
        /// is selected also reorders Items.
        /// </summary>
        public List<ResultItem> FilteredItems;
        public List<ResultItem> Items;
        public long TotalSize;

        /// <summary>
        /// Running totals over every checked item in all categories. Only SetCheckState changes
        /// them, and ShowStep zeroes them when the wizard moves forward.
        /// </summary>
        public long checkedSize = 0, checkedCount = 0;
        private string sDeletedFiles = StringTranslator.Translate("Deleted files: {0} [{1}]");
        private string sCheckedFiles = StringTranslator.Translate("Checked: {0} [{1}]");

        #region Sorting
        /// <summary>
        /// True sorts ascending. A click on the same column flips it, and a click on a new column
        /// resets it to ascending.
        /// </summary>
        private bool directionUp = false;
        private int selectedColumn = 0;
        /// <summary>
        /// Background colour for checked rows, applied in RetrieveVirtualItem.
        /// </summary>
        private Color checkColor = Color.FromArgb(255, 242, 201);
        #endregion

        public ucFastScanResultStep()
        {
            InitializeComponent();

            lvSubElements.VirtualMode = true;
            lvSubElements.CheckBoxes = true;
            // Row icons come from the shared extension image list, and RetrieveVirtualItem picks
            // an index for each file extension.
            lvSubElements.SmallImageList = ExtensionsHelper.images;
            lvSubElements.RetrieveVirtualItem += new RetrieveVirtualItemEventHandler(lvSubElements_RetrieveVirtualItem);
            lvSubElements.ColumnClick += new ColumnClickEventHandler(lvSubElements_ColumnClick);
            lvSubElements.MouseClick += new MouseEventHandler(lvSubElements_MouseClick);
            lvSubElements.KeyUp += new KeyEventHandler(lvSubElements_KeyUp);

            foreach (ColumnHeader col in lvSubElements.Columns)
                col.Text = StringTranslator.Translate(col.Text);

            llResetCheckStats.Text = StringTranslator.Translate(llResetCheckStats.Text);
            llResetCheckStats.Click += new EventHandler(llResetCheckStats_Click);
            tvFilter.AfterSelect += new TreeViewEventHandler(tvFilter_AfterSelect);
		}

        /// <summary>
        /// The list size is set to 0 before FilteredItems is replaced, so the list view does not
        /// request rows by stale indices during the swap. It is then set to the new count.
        /// </summary>
        void tvFilter_AfterSelect(object sender, TreeViewEventArgs e)
        {
            lvSubElements.BeginUpdate();
            lvSubElements.VirtualListSize = 0;
            lock (FilteredItems)
            {
                if (e.Node.Level == 0)
                    FilteredItems = Items;
                else
                {
                    // A child node keeps only the items whose Category equals the node's Tag, and
                    // the original Items list is left untouched.
                    FilteredItems = new List<ResultItem>();
                    foreach (ResultItem item in Items)
                        if (e.Node.Tag != null && item.Category.Equals(e.Node.Tag))
                            FilteredItems.Add(item);
                }
            }
            lvSubElements.VirtualListSize = FilteredItems.Count;
            lvSubElements.EndUpdate();
        }

        /// <summary>
        /// Called after every check change. Virtual rows hold no state, so Invalidate makes the
        /// list view request them again with the new check images and colours.
        /// </summary>
        private void UpdateStat()
        {
            lblChecked.Text = string.Format(sCheckedFiles, checkedCount, Utils.SizeToStr(checkedSize));
            BtnsEnableChange(true, checkedCount > 0);
            lvSubElements.Invalidate();
        }

        # region toolStrip events
        /// <summary>
        /// Clears checks on every item in Items, not just the current filter, so both totals return
        /// to zero across all categories.
        /// </summary>
        void llResetCheckStats_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < Items.Count; i++)
                SetCheckState(Items[i], i, false);
            UpdateStat();
        }

        /// <summary>
        /// Checks only the visible, filtered items; items that are already checked leave the totals
        /// unchanged.
        /// </summary>
        private void btnToolCheckAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < FilteredItems.Count; i++)
                SetCheckState(FilteredItems[i], i, true);
            UpdateStat();
        }

        private void btnToolUncheckAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < FilteredItems.Count; i++)
                SetCheckState(FilteredItems[i], i, false);
            UpdateStat();
        }

        /// <summary>
        /// With check null the item's state is toggled; with a value it is set, and the totals move
        /// only when the state really changes. Example: forcing true on an unchecked 500-byte item
        /// adds 1 and 500, and forcing true again adds nothing.
        /// </summary>
        private void SetCheckState(ResultItem item, int index, bool? check = null)
        {
            if (check == null)
            {
                if (item.IsChecked)
                {
                    checkedSize -= item.Element.Size;
                    checkedCount -= 1;
                }
                else
                {
                    checkedSize += item.Element.Size;
                    checkedCount += 1;
                }
                item.IsChecked = !item.IsChecked;
            }
            else
            {
                if (item.IsChecked != check)
                {
                    if (item.IsChecked)
                    {
                        checkedSize -= item.Element.Size;
                        checkedCount -= 1;
                    }
                    else
                    {
                        checkedSize += item.Element.Size;
                        checkedCount += 1;
                    }
                }
                item.IsChecked = (bool)check;
            }
        }
        #endregion

        # region listview events
        /// <summary>
        /// Space toggles each selected row on its own, so in a mixed selection every row flips
        /// rather than all taking one state. Selected indices are positions in FilteredItems.
        /// </summary>
        void lvSubElements_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Space)
            {
                lock (lvSubElements.SelectedIndices)
                {
                    for (int i = 0; i < lvSubElements.SelectedIndices.Count; i++)
                        SetCheckState(FilteredItems[lvSubElements.SelectedIndices[i]], lvSubElements.SelectedIndices[i]);
                }
                UpdateStat();
            }
        }

        void lvSubElements_MouseClick(object sender, MouseEventArgs e)
        {
            ListViewItem item = lvSubElements.GetItemAt(e.X, e.Y);
            // Only a click near the row's left edge, where the state image sits, toggles the row;
            // clicks elsewhere just select.
            if (item != null && e.X < 16)
                SetCheckState(FilteredItems[item.Index], item.Index);
            UpdateStat();
        }

        void lvSubElements_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Example: clicking Size on a list sorted by Name sets ascending, and clicking Size
            // again makes it descending.
            directionUp = selectedColumn == e.Column ? !directionUp : true;
            selectedColumn = e.Column;

            // The cases follow the column order added in InitializeComponent. List.Sort is
            // unstable, so rows with equal keys may change order between clicks.
            switch (selectedColumn)
            {
                case 0:     //name
                    FilteredItems.Sort((p1, p2) => { return directionUp ? p1.Element.Name.CompareTo(p2.Element.Name) : p2.Element.Name.CompareTo(p1.Element.Name); });
                    break;

                case 1:     //drive
                    FilteredItems.Sort((p1, p2) => { return directionUp ? p1.Drive.CompareTo(p2.Drive) : p2.Drive.CompareTo(p1.Drive); });
                    break;

                case 2:     //path
                    FilteredItems.Sort((p1, p2) => { return directionUp ? p1.Path.CompareTo(p2.Path) : p2.Path.CompareTo(p1.Path); });
                    break;

                case 3:     //type
                    FilteredItems.Sort((p1, p2) => { return directionUp ? p1.Type.CompareTo(p2.Type) : p2.Type.CompareTo(p1.Type); });
                    break;

                case 4:     //size
                    FilteredItems.Sort((p1, p2) => { return directionUp ? p1.Element.Size.CompareTo(p2.Element.Size) : p2.Element.Size.CompareTo(p1.Element.Size); });
                    break;

                case 5:     //date
                    FilteredItems.Sort((p1, p2) => { return directionUp ? p1.Element.DateWrite.CompareTo(p2.Element.DateWrite) : p2.Element.DateWrite.CompareTo(p1.Element.DateWrite); });
                    break;
            }

            // Clears the image on every header, then marks only the clicked header, with an index
            // chosen by sort direction.
            foreach (ColumnHeader header in lvSubElements.Columns) header.ImageIndex = 0;
            lvSubElements.Columns[e.Column].ImageIndex = directionUp ? 2 : 1;
            lvSubElements.Invalidate();
        }

        /// <summary>
        /// Builds a new ListViewItem each time the list view asks for a row. Sub-items must be
        /// added in column order: Drive, Path, Type, Size, Last Modify.
        /// </summary>
        void lvSubElements_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            ResultItem item;
            lock (FilteredItems)
            {
                item = FilteredItems[e.ItemIndex];

                e.Item = new ListViewItem(item.Element.Name);
                e.Item.SubItems.Add(item.Drive);
                e.Item.SubItems.Add(item.Path);
                e.Item.SubItems.Add(item.Type);
                e.Item.SubItems.Add(Utils.SizeToStr(item.Element.Size));
                e.Item.SubItems.Add(item.Element.DateWrite.ToString());
                e.Item.ImageIndex = ExtensionsHelper.GetDescription(item.Element.Extension).ImageIndex;

                if (item.IsChecked)
                {
                    // State images 0 and 1 follow the order of imagesCheckboxes: check, then
                    // uncheck.
                    e.Item.StateImageIndex = 0;
                    e.Item.ForeColor = SystemColors.WindowText;
                    e.Item.BackColor = checkColor;
                }
                else
                {
                    e.Item.StateImageIndex = 1;
                    e.Item.ForeColor = SystemColors.WindowText;
                    e.Item.BackColor = SystemColors.Window;
                }
            }
        }
        # endregion

        /// <summary>
        /// Rebuilds the filter tree on every showing, with a root that counts all items and one
        /// child per Categories entry.
        /// </summary>
        public override void ShowStep()
        {
            tvFilter.Nodes.Clear();
            var root = new TreeNode(string.Format(StringTranslator.Translate("All FileTypes ({0})"), Items.Count));
            foreach (var item in Categories)
            {
                var node = new TreeNode(string.Format("{0} ({1})", item.Key, item.Value));
                node.Tag = item.Key;
                root.Nodes.Add(node);
            }
            tvFilter.Nodes.Add(root);
            tvFilter.ExpandAll();
            // Set before the root is selected: that raises AfterSelect, which locks FilteredItems
            // and rebuilds it from Items.
            FilteredItems = Items;
            tvFilter.SelectedNode = root;

            // The counters are zeroed only when arriving by moving forward; coming back to this
            // step keeps the previous totals.
            if (GetWizard().IsNextStep)
            {
                checkedCount = 0;
                checkedSize = 0;
            }
            this.BtnsEnableChange(true, checkedCount > 0);
            lvSubElements.VirtualListSize = FilteredItems.Count;
            lblTotalDeleted.Text = string.Format(sDeletedFiles, Items.Count, Utils.SizeToStr(TotalSize));
            UpdateStat();
            base.ShowStep();
        }
	}
}
