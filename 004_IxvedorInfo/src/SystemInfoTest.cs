using System;
using System.Diagnostics;
using System.Threading;
using NUnit.Framework;

namespace Ixvedor.Info
{
	/// <summary>
	/// Tests of SystemInfo over the WMI stand-in, which serves this machine's process sessions.
	/// </summary>
	[TestFixture]
	public class SystemInfoTest
	{
		static SessionData Find(uint id)
		{
			foreach (SessionData s in SystemInfo.GetSessions())
				if (s.SessionID == id) return s;
			return null;
		}

		[Test] public void GetAndKillSession()
		{
			ProcessStartInfo start = new ProcessStartInfo("setsid", "sleep 60");
			start.UseShellExecute = false;
			Process p = Process.Start(start);
			uint id = (uint)p.Id;
			SessionData s = null;
			for (int i = 0; i < 50 && s == null; i++, Thread.Sleep(100)) s = Find(id);
			Assert.IsNotNull(s);
			Assert.AreEqual(Environment.UserName, s.UserName);
			Assert.AreEqual(SessionLogonType.Service, s.LogonType);
			Assert.That(s.Started, Is.InRange(DateTime.Now.AddMinutes(-1), DateTime.Now.AddSeconds(2)));

			SystemInfo.KillSession(id);
			Assert.IsTrue(p.WaitForExit(5000));
			Assert.IsNull(Find(id));
			// No longer a session: nothing is done.
			SystemInfo.KillSession(id);
		}
	}
}
