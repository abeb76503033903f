// Stand-in for the Win32 calls (kernel32 file reads, shell32 file info) that the program makes.
// On this host a "handle" is a GCHandle to a FileStream or an event object; reads are synchronous
// FileStream reads at the requested offset, and there is no shell to give file icons.
using System;
using System.IO;
using System.Runtime.InteropServices;

public static class Windows32
{
	public struct OVERLAPPED
	{
		public IntPtr InternalHigh;
		public long Offset;
		public IntPtr hEvent;
	}

	public struct SHFILEINFO
	{
		public IntPtr hIcon;
	}

	public static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

	public const int ERROR_IO_PENDING = 997;

	public enum WaitFlags : int
	{
		WAIT_OBJECT_0 = 0,
		WAIT_TIMEOUT = 0x102,
	}

	/// <summary>
	/// Opens the path for reading whatever access is asked; INVALID_HANDLE_VALUE when it can't be
	/// opened.
	/// </summary>
	public static IntPtr CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes,
		uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile)
	{
		try
		{
			var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			return GCHandle.ToIntPtr(GCHandle.Alloc(stream));
		}
		catch (Exception)
		{
			return INVALID_HANDLE_VALUE;
		}
	}

	/// <summary>
	/// Reads up to count bytes at overlapped.Offset; fewer at the end of the file. The read ends
	/// before it returns; false for INVALID_HANDLE_VALUE.
	/// </summary>
	public static bool ReadFile(IntPtr file, byte[] buffer, int count, ref long bytesRead, ref OVERLAPPED overlapped)
	{
		if (file == INVALID_HANDLE_VALUE)
			return false;
		var stream = GCHandle.FromIntPtr(file).Target as FileStream;
		if (stream == null)
			return false;
		lock (stream)
		{
			stream.Position = overlapped.Offset;
			int read, total = 0;
			while (total < count && (read = stream.Read(buffer, total, count - total)) > 0)
				total += read;
			bytesRead = total;
		}
		return true;
	}

	public static IntPtr CreateEvent(IntPtr eventAttributes, bool manualReset, bool initialState, string name)
	{
		return GCHandle.ToIntPtr(GCHandle.Alloc(new object()));
	}

	/// <summary>
	/// Reads finish before ReadFile returns, so there is never anything to wait for.
	/// </summary>
	public static int WaitForSingleObject(IntPtr handle, int milliseconds)
	{
		return (int)WaitFlags.WAIT_OBJECT_0;
	}

	/// <summary>
	/// Reads end before ReadFile returns, so the result is always there.
	/// </summary>
	public static bool GetOverlappedResult(IntPtr file, ref OVERLAPPED overlapped, ref long bytesRead, bool wait)
	{
		return true;
	}

	public static bool CancelIo(IntPtr file)
	{
		return true;
	}

	public static bool ResetEvent(IntPtr handle)
	{
		return true;
	}

	public static bool CloseHandle(IntPtr handle)
	{
		if (handle == IntPtr.Zero)
			return false;
		var gch = GCHandle.FromIntPtr(handle);
		(gch.Target as IDisposable)?.Dispose();
		gch.Free();
		return true;
	}

	/// <summary>
	/// There is no shell here, so no icon handle is ever handed out and there is none to destroy.
	/// </summary>
	public static bool DestroyIcon(IntPtr icon)
	{
		return false;
	}

	/// <summary>
	/// There is no shell here: no file info, so zero.
	/// </summary>
	public static IntPtr SHGetFileInfo(string path, uint fileAttributes, ref SHFILEINFO info, uint fileInfoSize, uint flags)
	{
		return IntPtr.Zero;
	}
}
