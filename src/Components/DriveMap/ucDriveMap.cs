/*
 * Draws a drive map for the physical drive that owns the selected drive: one framed box for the
 * disk, partition boxes inside it and logical-drive boxes inside each partition, with the selected
 * element highlighted. Setting SelectedElement finds the owning PhysicalDrive and invalidates;
 * OnPaint then calls DrawRoot, which calls DrawPartition, which calls DrawLogical. Each level
 * stores its computed Rectangle on its drive object, and the next level lays out from that parent
 * rectangle, so the calls must run in this order.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using FileRecovery.Classes;
using FileRecovery.Properties;

namespace FileRecovery.Components.DriveMap
{
	public class ucDriveMap : UserControl
	{
		#region Attributes

		private IContainer components;
		/// <summary>
		/// Plain pens and brushes paint unselected elements; the "Active" pair paints the selected
		/// one.
		/// </summary>
		private Pen borderPen = new Pen(Color.Silver);
		private Brush backgroundBrush = new TextureBrush(Resources.deactive_bg, WrapMode.Tile);
		private Brush backgroundDataBrush = new TextureBrush(Resources.data_bg, WrapMode.Tile);
		private Pen borderActivePen = new Pen(Color.Gray);
		private Brush backgroundActiveBrush = new TextureBrush(Resources.widget_bg, WrapMode.Tile);
		private Brush backgroundActiveDataBrush = new TextureBrush(Resources.data_bg, WrapMode.Tile);
		private Font textFont = new Font(SystemFonts.DefaultFont.FontFamily, 8F);
		/// <summary>
		/// A shared system brush not created by this control, so Dispose leaves it alone.
		/// </summary>
		private Brush textFontBrush = SystemBrushes.ControlText;
		private StringFormat textFontFormat = new StringFormat()
			{
				Alignment = StringAlignment.Center,
				LineAlignment = StringAlignment.Center,
			};
		
		#endregion
		
		#region Properties
		
		private Drive selectedElement;
		private PhysicalDrive Root;
		/// <summary>
		/// Pixel gaps between a box and its parent's edges, and between sibling boxes; a
		/// root_padding of 0 makes the disk frame fill the control.
		/// </summary>
		private int root_padding = 0;
        private int part_padding = 4;
        private int disk_padding = 4;
		public Drive SelectedElement
		{
			get { return selectedElement; }
			set
			{
				selectedElement = value;
				if (selectedElement != null)
				{
					// Walks up Parent links to the owning physical drive: two levels from a
					// logical drive, one from a partition. Any other Drive subtype leaves Root
					// unchanged.
					if (selectedElement is LogicalDrive)
						Root = selectedElement.Parent.Parent as PhysicalDrive;
					else if (selectedElement is PartitionDrive)
						Root = selectedElement.Parent as PhysicalDrive;
					else if (selectedElement is PhysicalDrive)
						Root = selectedElement as PhysicalDrive;
				}
				else
					Root = null;
				Invalidate();
			}
		}
		
		#endregion
		
		public ucDriveMap()
		{
			InitializeComponent();

			// double buffering
			DoubleBuffered = true;
		}
		
		#region Events
		
		protected override void OnPaint(PaintEventArgs e)
		{
			if (Root != null)
				DrawRoot(Root, e.Graphics);
			base.OnPaint(e);
		}
		
		#endregion
		
		#region Functions
		
		public void DrawRoot(PhysicalDrive root, Graphics g)
		{
			// select border pen
			Pen p = borderPen;
			Brush b = backgroundBrush;
			// The disk frame is highlighted only when the physical drive itself is selected.
			if (Root == selectedElement)
			{
				p = borderActivePen;
				b = backgroundActiveBrush;
			}

			// persist rectangle
			root.Rectangle = new Rectangle(
				root_padding,
				root_padding,
				Width - 1 - root_padding * 2,
				Height - 1 - root_padding * 2);
			// The -1 in the rectangle size keeps DrawRectangle's outline, which reaches one pixel
			// past the size, inside the control.
			g.FillRectangle(b, root.Rectangle);
			g.DrawRectangle(p, root.Rectangle);
			
			// draw text
			if (root.GetPartitionDrives().Count == 0)
				g.DrawString(string.Format("{0}, {1}", root.Caption, Utils.SizeToStr(root.Size)), textFont, textFontBrush, root.Rectangle, textFontFormat);

			// draw partitions and logical disks
			else
				DrawPartition(root, g);
		}
		
		/// <summary>
		/// Only called when the disk has partitions, so the division by their count is never by
		/// zero. With width 400 and 3 partitions, w = min(50, (400 - 12) / 3) = 50, a floor so tiny
		/// partitions stay visible.
		/// </summary>
		public void DrawPartition(PhysicalDrive root, Graphics g)
		{
			// calculate absolute minimum plus space for padding has to be a full pixel for fast rendering
			int w = Math.Max(1, Math.Min(50, (root.Rectangle.Width - root.GetPartitionDrives().Count * part_padding) / root.GetPartitionDrives().Count));
			
			// check elements that would require more space than the current partition would offer resulting in a minimum size of w
			int used = 0;
			foreach (PartitionDrive pd in root.GetPartitionDrives())
			{
				// First pass totals the width of partitions clamped to the floor w. Disk size 1000
				// with partitions 10, 490 and 500: the first gets 4 + 4 = 8, clamped to 50, so
				// used = 50 and max = 350.
				int p = Math.Max(w, (int)(root.Rectangle.Width / (double)root.Size * pd.Size) + part_padding);
				if (p <= w)
					used += p;
			}
			
			// resize elements
			int max = root.Rectangle.Width - used;
			int x = root.Rectangle.X + part_padding;
			foreach (PartitionDrive pd in root.GetPartitionDrives())
			{
				// calculate width
				int p = Math.Max(w, (int)(root.Rectangle.Width / (double)root.Size * pd.Size) - part_padding);
				// Larger partitions share only the width left after clamped ones: 490 becomes
				// (int)(350 / 1000 * 490) - 4 = 167 instead of 192.
				if (p > w)
					p = Math.Max(w, (int)(max / (double)root.Size * pd.Size) - part_padding);
				
				// select border pen
				Pen b = borderPen;
				Brush bg = backgroundBrush;
				if (pd == selectedElement)
				{
					b = borderActivePen;
					bg = backgroundActiveBrush;
				}
				
				// persist rectangle
				pd.Rectangle = new Rectangle(x, root.Rectangle.Y + part_padding, p - part_padding, root.Rectangle.Height - part_padding * 2);
				// Boxes start one padding in from the parent's left edge and are p - padding wide;
				// x then advances by p, leaving a padding gap between neighbours.
				g.FillRectangle(bg, pd.Rectangle);
				g.DrawRectangle(b, pd.Rectangle);
				
				// draw text
				if (pd.GetLogicalDrives().Count == 0)
					g.DrawString(string.Format("{0}", Utils.SizeToStr(pd.Size)), textFont, textFontBrush, pd.Rectangle, textFontFormat);
				
				// draw logical drives
				else
					DrawLogical(pd, g);
					
				// increment offset
				x += p;
			}
		}
		
		/// <summary>
		/// Same two-pass layout as DrawPartition, applied to the logical drives within the
		/// partition's stored rectangle.
		/// </summary>
		public void DrawLogical(PartitionDrive part, Graphics g)
		{
			// calculate absolute minimum plus space for padding has to be a full pixel for fast rendering
			int w = Math.Max(1, Math.Min(50, (part.Rectangle.Width - part.GetLogicalDrives().Count * disk_padding) / part.GetLogicalDrives().Count));
			
			// check elements that would require more space than the current partition would offer resulting in a minimum size of w
			int used = 0;
			foreach (LogicalDrive ld in part.GetLogicalDrives())
			{
				int p = Math.Max(w, (int)(part.Rectangle.Width / (double)part.Size * ld.Size) + disk_padding);
				if (p <= w)
					used += p;
			}
			
			// resize elements
			int max = part.Rectangle.Width - used;
			int x = part.Rectangle.X + disk_padding;
			foreach (LogicalDrive ld in part.GetLogicalDrives())
			{
				// calculate width
				int p = Math.Max(w, (int)(part.Rectangle.Width / (double)part.Size * ld.Size) - disk_padding);
				if (p > w)
					p = Math.Max(w, (int)(max / (double)part.Size * ld.Size) - disk_padding);
				
				// select border pen
				Pen b = borderPen;
				Brush bg = backgroundBrush;
				if (ld == selectedElement)
				{
					b = borderActivePen;
					bg = backgroundActiveBrush;
				}
				
				// persist rectangle
				ld.Rectangle = new Rectangle(x, part.Rectangle.Y + part_padding, p - disk_padding, part.Rectangle.Height - disk_padding * 2);
				g.FillRectangle(bg, ld.Rectangle);
				
				// visualize hd space
				ulong d = ld.Size - ld.FreeSpace;
				// Used space is Size minus FreeSpace, scaled to the box width: a 100-pixel box on
				// a drive that is half full gives dp = 50 - 2 = 48, and the bar is 47 pixels wide.
				int dp = Math.Max(1, (int)(ld.Rectangle.Width / (double)ld.Size * d) - 2);
				Rectangle rect = new Rectangle(
					ld.Rectangle.X,
					ld.Rectangle.Y,
					dp - 1,
					ld.Rectangle.Height);
				// The used-space bar is filled before the border and text so both stay visible on
				// top of it.
				g.FillRectangle(backgroundDataBrush, rect);
				
				// draw border
				g.DrawRectangle(b, ld.Rectangle);
				
				// draw text
				g.DrawString(string.Format("{0} ({1})", ld.Caption, Utils.SizeToStr(ld.Size)), textFont, textFontBrush, ld.Rectangle, textFontFormat);
					
				// increment offset
				x += p;
			}
		}
		
		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			if (disposing)
			{
				// Only the pens, brushes and font this control created are disposed, and only on
				// an explicit Dispose.
				borderPen.Dispose();
				borderActivePen.Dispose();
				backgroundBrush.Dispose();
				backgroundDataBrush.Dispose();
				backgroundActiveBrush.Dispose();
				backgroundActiveDataBrush.Dispose();
				textFont.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new Container();
			AutoScaleMode = AutoScaleMode.Font;
		}
	}
}
