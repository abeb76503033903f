// Stand-in for the maker's CommonLibrary (not to be had): double-buffered controls and a link
// label that opens its Url.
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace CommonLibrary.Components
{
	public class ucBufferedTreeView : TreeView
	{
		public ucBufferedTreeView()
		{
			DoubleBuffered = true;
		}
	}

	public class ucBuferedListView : ListView
	{
		public ucBuferedListView()
		{
			DoubleBuffered = true;
		}

		/// <summary>
		/// Mono's ListView raises no MouseClick for a click on its items, as Windows' does; it is
		/// raised here on the mouse-up.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			OnMouseClick(e);
		}
	}

	public class ucBufferedPanel : Panel
	{
		public ucBufferedPanel()
		{
			DoubleBuffered = true;
		}
	}

	public class ucLinkLabel : LinkLabel
	{
		/// <summary>
		/// Opened on a click when set.
		/// </summary>
		public string Url { get; set; }

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			if (!string.IsNullOrEmpty(Url))
				Process.Start(Url);
		}
	}
}
