/*
 * Wraps the Remote Desktop Services API in wtsapi32.dll to list a server's sessions, read their
 * properties and log them off. Each operation has three overloads: one taking a server name opens
 * a handle with WTSOpenServer and closes it in finally, one uses WTS_CURRENT_SERVER_HANDLE for the
 * local machine, and both delegate to the overload taking a handle, which does the work.
 * ListSessions enumerates session IDs and calls GetSessionData for each, which queries one
 * property at a time into a TerminalSession. The public wrappers catch exceptions and return an
 * empty array, null or false instead.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;

namespace Ixvedor.Info
{
	/// <summary>
	/// Member order sets the ordinal values, and GetSessionData reads the state as a 32-bit integer
	/// and casts it, so reordering would mislabel states.
	/// </summary>
	public enum WTS_CONNECTSTATE_CLASS
	{
		Active,
		Connected,
		ConnectQuery,
		Shadow,
		Disconnected,
		Idle,
		Listen,
		Reset,
		Down,
		Init
	}

	/// <summary>
	/// Ordinals 0, 1 and 2 must match the 16-bit protocol code that GetSessionData reads and casts.
	/// </summary>
	public enum WTS_PROTOCOL_TYPE
	{
		Console,
		ICA,
		RDP
	}

	/// <summary>
	/// Only the ID is set by the constructor; the public fields stay null until GetSessionData
	/// fills them.
	/// </summary>
	public class TerminalSession
	{
		private int _SessionId;
		public string ApplicationName;
		public string ClientName;
		public WTS_PROTOCOL_TYPE ClientProtocolType;
		public WTS_CONNECTSTATE_CLASS ConnectState;
		public string DomainName;
		public string InitialProgram;
		public string UserName;
		public string WinStationName;
		public string WorkingDirectory;

		public int SessionId
		{
			get { return _SessionId; }
		}
		public TerminalSession(int sessionID)
		{
			this._SessionId = sessionID;
		}
	}


	public class TerminalServices
	{
		/// <summary>
		/// With no CharSet these imports default to ANSI and bind to the A entry points, which is
		/// why returned strings are read with PtrToStringAnsi.
		/// </summary>
		[DllImport("wtsapi32.dll", SetLastError = true)]
		static extern IntPtr WTSOpenServer([MarshalAs(UnmanagedType.LPStr)] String pServerName);
		[DllImport("wtsapi32.dll", SetLastError = true)]
		static extern void WTSCloseServer(IntPtr hServer);
		[DllImport("wtsapi32.dll", SetLastError = true)]
		static extern int WTSEnumerateSessions(
			IntPtr hServer,
			[MarshalAs(UnmanagedType.U4)] Int32 Reserved,
			[MarshalAs(UnmanagedType.U4)] Int32 Version,
			ref IntPtr ppSessionInfo,
			[MarshalAs(UnmanagedType.U4)] ref Int32 pCount);

		[DllImport("wtsapi32.dll", ExactSpelling = true)]
		static extern void WTSFreeMemory(IntPtr pMemory);

		/// <summary>
		/// A true return means success; the buffer it allocates must be released with
		/// WTSFreeMemory.
		/// </summary>
		[DllImport("Wtsapi32.dll", SetLastError = true)]
		public static extern bool WTSQuerySessionInformation(
			 IntPtr hServer, int sessionId, WTS_INFO_CLASS wtsInfoClass, out IntPtr ppBuffer, out uint pBytesReturned);

		[DllImport("wtsapi32.dll", SetLastError = true)]
		public static extern int WTSLogoffSession(IntPtr hServer, int SessionId, bool bWait);

		/// <summary>
		/// Field order and types must mirror the native WTS_SESSION_INFO, because ListSessions
		/// steps through the returned array by Marshal.SizeOf of this struct.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct WTS_SESSION_INFO
		{
			public Int32 SessionID;

			[MarshalAs(UnmanagedType.LPStr)]
			public String pWinStationName;

			public WTS_CONNECTSTATE_CLASS State;
		}

		/// <summary>
		/// Passed to the native call as an integer, so member order must keep each name at its
		/// native ordinal.
		/// </summary>
		public enum WTS_INFO_CLASS
		{
			WTSInitialProgram,
			WTSApplicationName,
			WTSWorkingDirectory,
			WTSOEMId,
			WTSSessionId,
			WTSUserName,
			WTSWinStationName,
			WTSDomainName,
			WTSConnectState,
			WTSClientBuildNumber,
			WTSClientName,
			WTSClientDirectory,
			WTSClientProductId,
			WTSClientHardwareId,
			WTSClientAddress,
			WTSClientDisplay,
			WTSClientProtocolType
		}

		/// <summary>
		/// A zero handle makes the WTS calls act on the local server.
		/// </summary>
		public static IntPtr WTS_CURRENT_SERVER_HANDLE = IntPtr.Zero;

		public static IntPtr OpenServer(String Name)
		{
			IntPtr server = WTSOpenServer(Name);
			return server;
		}

		public static void CloseServer(IntPtr ServerHandle)
		{
			WTSCloseServer(ServerHandle);
		}

		/// <summary>
		/// Any failure yields an empty array; CloseServer runs in finally even when OpenServer did
		/// not succeed.
		/// </summary>
		public static TerminalSession[] ListSessions(String ServerName)
		{
			IntPtr server = IntPtr.Zero;
			TerminalSession[] objSessions = null;
			try
			{
				server = OpenServer(ServerName);
				objSessions = ListSessions(server);
			}
			catch (Exception)
			{
				objSessions = new TerminalSession[0];
			}
			finally
			{
				CloseServer(server);
			}
			return objSessions;
		}

		public static TerminalSession[] ListSessions()
		{
			try
			{
				return ListSessions(WTS_CURRENT_SERVER_HANDLE);
			}
			catch
			{
				return new TerminalSession[0];
			}
		}

		public static TerminalSession[] ListSessions(IntPtr Server)
		{
			ArrayList objSessions = new ArrayList();
			try
			{
				IntPtr ppSessionInfo = IntPtr.Zero;
				Int32 Count = 0;
				// Reserved must be 0 and Version 1; a nonzero return means ppSessionInfo points at
				// Count consecutive entries.
				Int32 retval = WTSEnumerateSessions(Server, 0, 1, ref ppSessionInfo, ref Count);
				Int32 dataSize = Marshal.SizeOf(typeof(WTS_SESSION_INFO));
				IntPtr current = ppSessionInfo;
				if (retval != 0)
				{
					for (int i = 0; i < Count; i++)
					{
						WTS_SESSION_INFO si = (WTS_SESSION_INFO)Marshal.PtrToStructure(current, typeof(WTS_SESSION_INFO));
						// The stride is the marshalled struct size, 12 bytes in a 32-bit process
						// and 24 in a 64-bit one, so entry i starts at ppSessionInfo plus i times
						// that size; adding through ToInt64 keeps the address intact on 64-bit.
						current = new IntPtr(current.ToInt64() + dataSize);
						TerminalSession objSession = GetSessionData(Server, si.SessionID);
						if (objSession != null) objSessions.Add(objSession);
					}
					// Freed only after every entry has been copied out with PtrToStructure;
					// freeing earlier would leave current pointing into released memory.
					WTSFreeMemory(ppSessionInfo);
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return (TerminalSession[])objSessions.ToArray(typeof(TerminalSession));
		}

		public static TerminalSession GetSessionData(String ServerName, int SessionID)
		{
			IntPtr server = IntPtr.Zero;
			TerminalSession objSession = null;
			try
			{
				server = OpenServer(ServerName);
				objSession = GetSessionData(server, SessionID);
			}
			catch
			{
				objSession = null;
			}
			finally
			{
				CloseServer(server);
			}
			return objSession;
		}

		public static TerminalSession GetSessionData(int SessionID)
		{
			TerminalSession objSession = null;
			try
			{
				objSession = GetSessionData(WTS_CURRENT_SERVER_HANDLE, SessionID);
			}
			catch
			{
				objSession = null;
			}
			return objSession;
		}

		/// <summary>
		/// Each property is queried, copied into managed memory, then freed with buffer reset to
		/// zero, so the finally block frees only a buffer left over by an exception. Any exception
		/// discards the partial session and returns null.
		/// </summary>
		public static TerminalSession GetSessionData(IntPtr Server, int SessionID)
		{
			TerminalSession objSession = null;
			IntPtr buffer = IntPtr.Zero;
			try
			{
				objSession = new TerminalSession(SessionID);
				UInt32 BytesReturned = 0;
				WTSQuerySessionInformation(Server, SessionID, WTS_INFO_CLASS.WTSApplicationName, out buffer, out BytesReturned);
				objSession.ApplicationName = Marshal.PtrToStringAnsi(buffer);
				WTSFreeMemory(buffer); buffer = IntPtr.Zero;
				WTSQuerySessionInformation(Server, SessionID, WTS_INFO_CLASS.WTSClientName, out buffer, out BytesReturned);
				objSession.ClientName = Marshal.PtrToStringAnsi(buffer);
				WTSFreeMemory(buffer); buffer = IntPtr.Zero;
				WTSQuerySessionInformation(Server, SessionID, WTS_INFO_CLASS.WTSClientProtocolType, out buffer, out BytesReturned);
				// The protocol type comes back as a 16-bit value, hence ReadInt16, while the
				// connect state below is read as 32 bits.
				objSession.ClientProtocolType = (WTS_PROTOCOL_TYPE)Marshal.ReadInt16(buffer);
				WTSFreeMemory(buffer); buffer = IntPtr.Zero;
				WTSQuerySessionInformation(Server, SessionID, WTS_INFO_CLASS.WTSConnectState, out buffer, out BytesReturned);
				objSession.ConnectState = (WTS_CONNECTSTATE_CLASS)Marshal.ReadInt32(buffer);
				WTSFreeMemory(buffer); buffer = IntPtr.Zero;
				WTSQuerySessionInformation(Server, SessionID, WTS_INFO_CLASS.WTSDomainName, out buffer, out BytesReturned);
				objSession.DomainName = Marshal.PtrToStringAnsi(buffer);
				WTSFreeMemory(buffer); buffer = IntPtr.Zero;
				WTSQuerySessionInformation(Server, SessionID, WTS_INFO_CLASS.WTSInitialProgram, out buffer, out BytesReturned);
				objSession.InitialProgram = Marshal.PtrToStringAnsi(buffer);
				WTSFreeMemory(buffer); buffer = IntPtr.Zero;
				WTSQuerySessionInformation(Server, SessionID, WTS_INFO_CLASS.WTSUserName, out buffer, out BytesReturned);
				objSession.UserName = Marshal.PtrToStringAnsi(buffer);
				WTSFreeMemory(buffer); buffer = IntPtr.Zero;
				WTSQuerySessionInformation(Server, SessionID, WTS_INFO_CLASS.WTSWinStationName, out buffer, out BytesReturned);
				objSession.WinStationName = Marshal.PtrToStringAnsi(buffer);
				WTSFreeMemory(buffer); buffer = IntPtr.Zero;
				WTSQuerySessionInformation(Server, SessionID, WTS_INFO_CLASS.WTSWorkingDirectory, out buffer, out BytesReturned);
				objSession.WorkingDirectory = Marshal.PtrToStringAnsi(buffer);
				WTSFreeMemory(buffer); buffer = IntPtr.Zero;
			}
			catch
			{
				objSession = null;
			}
			finally
			{
				WTSFreeMemory(buffer); buffer = IntPtr.Zero;
			}
			return objSession;
		}

		public static bool LogoffSession(String ServerName, int SessionID)
		{
			IntPtr server = IntPtr.Zero;
			bool retVal = false;
			try
			{
				server = OpenServer(ServerName);
				retVal = LogoffSession(server, SessionID);
			}
			catch
			{
				retVal = false;
			}
			finally
			{
				CloseServer(server);
			}
			return retVal;
		}

		public static bool LogoffSession(int SessionID)
		{
			bool retVal = false;
			try
			{
				retVal = LogoffSession(WTS_CURRENT_SERVER_HANDLE, SessionID);
			}
			catch
			{
				retVal = false;
			}
			return retVal;
		}

		/// <summary>
		/// bWait false returns once the request is sent, without waiting for the logoff to finish;
		/// a nonzero result counts as success.
		/// </summary>
		public static bool LogoffSession(IntPtr Server, int SessionID)
		{
			bool retVal = false;
			try
			{
				if (WTSLogoffSession(Server, SessionID, false) != 0)
				{
					retVal = true;
				}
			}
			catch
			{
				retVal = false;
			}
			return retVal;
		}

		[DllImport("Kernel32.dll", SetLastError = true)]
		private static extern uint FormatMessage(uint dwFlags, IntPtr lpSource, uint dwMessageId, uint dwLanguageId, ref IntPtr lpBuffer, uint nSize, IntPtr pArguments);

		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern IntPtr LocalFree(IntPtr hMem);

		/// <summary>
		/// Must be called right after a failing SetLastError import, since it reads the thread's
		/// last Win32 error. The allocate-buffer flag makes the system allocate lpBuffer, which is
		/// why the text is copied and the buffer released with LocalFree; null is returned if
		/// FormatMessage fails.
		/// </summary>
		private static string DisplayError()
		{
			int lastError = Marshal.GetLastWin32Error();
			//FORMAT_MESSAGE_ALLOCATE_BUFFER = 	0x00000100,
			//FORMAT_MESSAGE_IGNORE_INSERTS  = 	0x00000200,
			//FORMAT_MESSAGE_FROM_SYSTEM     = 	0x00001000,

			IntPtr lpBuffer = IntPtr.Zero;
			uint returnCode = FormatMessage(0x100 | 0x200 | 0x1000, IntPtr.Zero, (uint)lastError, 0, ref lpBuffer, 0, IntPtr.Zero);
			if (returnCode == 0)
			{
				int err = Marshal.GetLastWin32Error();

				return null;
			}
			string sRet = Marshal.PtrToStringAnsi(lpBuffer);

			lpBuffer = LocalFree(lpBuffer);
			return sRet;
		}
	}
}
