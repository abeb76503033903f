// Stand-in for BlackFox.Win32.Icons, which asks the Windows shell for a file type's icon.
// There is no shell here, so every extension gets a blank icon of the asked size.
using System.Drawing;

namespace BlackFox.Win32
{
	public static class Icons
	{
		public enum SystemIconSize
		{
			Large = 0,
			Small = 1,
		}

		public static Icon IconFromExtension(string extension, SystemIconSize size)
		{
			int side = size == SystemIconSize.Small ? 16 : 32;
			using (var bitmap = new Bitmap(side, side))
				return Icon.FromHandle(bitmap.GetHicon());
		}
	}
}
