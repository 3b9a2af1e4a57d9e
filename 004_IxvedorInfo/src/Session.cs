/*
 * Lists logon sessions through WMI and ends the processes of one of them. GetSessions reads each
 * Win32_LogonSession instance into a SessionData, converts its DMTF StartTime with ToDateTime and
 * takes the user name from the first related Win32_UserAccount. Sessions with no related account,
 * or whose conversion throws, are left out of the result. KillSession finds a session by LogonId,
 * follows its Win32_SessionProcess associations to each process and calls Terminate, then throws
 * an exception listing the processes that did not end.
 */
using System;
using System.Management;
using System.Collections;

namespace Ixvedor.Info
{
	#region COLLECTIONS

	/// <summary>
	/// GetSessions parses the text of the LogonType that Win32_LogonSession reports into this enum,
	/// so each member's number must match that reported value; value 1 has no member.
	/// </summary>
	public enum SessionLogonType
	{
		System = 0,
		Interactive = 2,
		Network = 3,
		Batch = 4,
		Service = 5,
		Proxy = 6,
		Unlock = 7,
		NetworkCleartext = 8,
		NewCredentials = 9,
		RemoteInteractive = 10,
		CachedInteractive = 11,
		CachedRemoteInteractive = 12,
		CachedUnlock = 13
	}
	
	public class SessionData
	{
		public uint SessionID;
		public string UserName;
		public DateTime Started;
		public SessionLogonType LogonType;

		/// <summary>
		/// These defaults last only until GetSessions overwrites them; Started holds the
		/// construction time, not a session start.
		/// </summary>
		public SessionData()
		{
			SessionID = 0;
			UserName = "";
			Started = DateTime.Now;
			LogonType = SessionLogonType.Interactive;
		}
	}

	#endregion
	public class SystemInfo
	{
		#region GetSessions
		public static SessionData[] GetSessions()
		{
			ArrayList lst = new ArrayList();
			SelectQuery logonSessionQuery = new SelectQuery("SELECT * FROM Win32_LogonSession");
			ManagementObjectSearcher logonSessionSearcher = new ManagementObjectSearcher(logonSessionQuery);
			ManagementObjectCollection logonSessions = logonSessionSearcher.Get();
			foreach (ManagementObject logonSession in logonSessions)
			{
				try
				{
					// The continue below skips lst.Add, so a session with no related account is
					// dropped; an exception anywhere in this block likewise drops only this
					// session.
					SessionData sess = new SessionData();
					sess.SessionID = Convert.ToUInt32(logonSession.Properties["LogonId"].Value);
					sess.LogonType = (SessionLogonType)Enum.Parse(typeof(SessionLogonType), logonSession.Properties["LogonType"].Value.ToString());
					sess.Started = ToDateTime(logonSession.Properties["StartTime"].Value.ToString());

					ManagementObjectCollection users = logonSession.GetRelated("Win32_UserAccount");
					if (users.Count == 0)
						continue;

					// Only the first related account is read: its Caption if nonempty, otherwise
					// Name, otherwise SID.
					foreach (ManagementObject user in users)
					{
						sess.UserName = user.Properties["Caption"].Value.ToString();
						if (sess.UserName.Length == 0)
						{
							sess.UserName = user.Properties["Name"].Value.ToString();
							if (sess.UserName.Length > 0)
								break;
							sess.UserName = user.Properties["SID"].Value.ToString();
						}
						break;
					}
					lst.Add(sess);
				}
				catch (Exception)
				{
				}
			}
			return (SessionData[])lst.ToArray(typeof(SessionData));
		}
		#endregion
		#region KillSession

		/// <summary>
		/// sid is compared with LogonId as a quoted string inside the WQL query.
		/// </summary>
		public static void KillSession(uint sid)
		{
			string ERR_MSG = "Failed to terminate the following processes : {0}";
			SelectQuery logonSessionQuery = new SelectQuery(String.Format("SELECT * FROM Win32_LogonSession  WHERE LogonId = '{0}'", sid.ToString()));
			ManagementObjectSearcher logonSessionSearcher = new ManagementObjectSearcher(logonSessionQuery);
			ManagementObjectCollection logonSessions = logonSessionSearcher.Get();
			string sPIDs = "";
			foreach (ManagementObject logonSession in logonSessions)
			{
				ManagementObjectCollection processes = logonSession.GetRelationships("Win32_SessionProcess");
				foreach (ManagementObject process in processes)
				{
					// Dependent holds the object path of the process side of the association, so a
					// ManagementObject bound to it can invoke that process's Terminate; the single
					// argument 0 is the exit reason.
					ManagementObject proc = new ManagementObject((string)process.Properties["Dependent"].Value);
					object[] oResult = new object[] { (uint)0 };
					// A nonzero return status is a process that was not ended.
					if (Convert.ToUInt32(proc.InvokeMethod("Terminate", oResult)) != 0)
						sPIDs += (sPIDs.Length > 0 ? ", " : "") + process.Properties["Dependent"].Value;
				}
				// This check runs after each matched session's processes, so the message lists the
				// Dependent object paths collected so far rather than bare process IDs.
				if (sPIDs.Length > 0)
					throw new Exception(String.Format(ERR_MSG, sPIDs));
			}
		}
		#endregion
		#region GetDateTime from string
		/// <summary>
		/// Parses a 25-character DMTF datetime (yyyymmddHHMMSS.mmmmmmsUUU) by fixed offsets; a
		/// field of asterisks keeps its default, the current year for the year and 1 or 0 for the
		/// rest. Only the first three microsecond digits at offset 15 are read, as milliseconds,
		/// and the trailing UTC offset is ignored. Empty, null or wrong-length input returns
		/// DateTime.MinValue, and out-of-range fields make the DateTime constructor throw.
		/// </summary>
		private static DateTime ToDateTime(string dmtfDate)
		{
			int year = System.DateTime.Now.Year, month = 1, day = 1, hour = 0, minute = 0, second = 0, millisec = 0;
			string str = dmtfDate;
			string substr = string.Empty;
			if ((string.Empty == str) || (null == str))
				return DateTime.MinValue;
			if (str.Length != 25)
				return DateTime.MinValue;
			substr = str.Substring(0, 4);
			if ("****" != substr)
				year = int.Parse(substr);
			substr = str.Substring(4, 2);
			if ("**" != substr)
				month = int.Parse(substr);
			substr = str.Substring(6, 2);
			if ("**" != substr)
				day = int.Parse(substr);
			substr = str.Substring(8, 2);
			if ("**" != substr)
				hour = int.Parse(substr);
			substr = str.Substring(10, 2);
			if ("**" != substr)
				minute = int.Parse(substr);
			substr = str.Substring(12, 2);
			if ("**" != substr)
				second = int.Parse(substr);
			substr = str.Substring(15, 3);
			if ("***" != substr)
				millisec = int.Parse(substr);
			DateTime dt = new DateTime(year, month, day, hour, minute, second, millisec);
			return dt;
		}
		#endregion
	}
}
