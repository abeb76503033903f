using System;
using System.Runtime.InteropServices;

namespace FileRecovery.Classes
{
    public class SectorReader
    {

		/// <summary>
		/// Reads bytesToRead bytes at offset; the returned buffer always has that length and stays
		/// zero-filled when the handle is IntPtr.Zero.
		/// </summary>
		public static byte[] Read(IntPtr handle,long bytesToRead,long offset)
		{
		    byte[] ans = new byte[bytesToRead];
		
			long bytesRead = 0;
	if (handle != IntPtr.Zero)
	{
		// A pending read writes into ans and o until it ends, so ans stays pinned until then.
		GCHandle pinned = GCHandle.Alloc(ans, GCHandleType.Pinned);
	    Windows32.OVERLAPPED o = new Windows32.OVERLAPPED();
		o.hEvent = Windows32.CreateEvent(IntPtr.Zero, false, false, null);
	    o.Offset = offset;
	    o.InternalHigh = IntPtr.Zero;
				// A pending read is waited for up to 3000 ms on its event; on timeout it is cancelled,
				// and waited for until it ends, and the buffer may be partly filled.
				if (!Windows32.ReadFile(handle, ans, ans.Length, ref bytesRead, ref o) && Marshal.GetLastWin32Error() == Windows32.ERROR_IO_PENDING
					&& Windows32.WaitForSingleObject(o.hEvent, 3000) == (int)Windows32.WaitFlags.WAIT_TIMEOUT)
				{
		            Windows32.CancelIo(handle);
		            Windows32.GetOverlappedResult(handle, ref o, ref bytesRead, true);
				}
				Windows32.ResetEvent(o.hEvent);
		        Windows32.CloseHandle(o.hEvent);
		        pinned.Free();
	    	}		
	
		    return ans;
		}
    }
}
