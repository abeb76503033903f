using System;

namespace FileRecovery.Classes
{
    public class SectorReader
    {

		/// <summary>
		/// Reads bytesRead bytes at offset; the returned buffer always has that length and stays
		/// zero-filled when the handle is IntPtr.Zero.
		/// </summary>
		public static byte[] Read(IntPtr handle,long bytesRead,long offset)
		{
		    byte[] ans = new byte[bytesRead];
		
			long ByteRead = 0;
	if (handle != IntPtr.Zero)
	{
	    Windows32.OVERLAPPED o = new Windows32.OVERLAPPED();
		o.hEvent = Windows32.CreateEvent(IntPtr.Zero, false, false, null);
	    o.Offset = offset;
	    o.InternalHigh = IntPtr.Zero;
	    Windows32.ReadFile(handle, ans, ans.Length, ref ByteRead, ref o);
				// Waits up to 3000 ms; on timeout the pending read is cancelled and the buffer may
				// be partly filled.
				if (Windows32.WaitForSingleObject(handle, 3000) == (int)Windows32.WaitFlags.WAIT_TIMEOUT)
				{
		            Windows32.CancelIo(handle);
				}
				Windows32.ResetEvent(o.hEvent);
		        Windows32.CloseHandle(o.hEvent);
	    	}		
	
		    return ans;
		}
    }
}
