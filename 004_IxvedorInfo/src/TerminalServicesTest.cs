/*
 * Tests TerminalServices against session data read from a temporary file. Before each test, Write
 * rewrites the file and points WTSAPI32_SESSIONS at it, so every test starts from the same two
 * sessions. Text joins each session's fields with | and ends each session with a space, the form
 * used by the expected strings.
 */
using System;
using System.IO;
using NUnit.Framework;

namespace Ixvedor.Info
{
	/// <summary>
	/// Tests of TerminalServices over the wtsapi32 stand-in, which serves the sessions file named by WTSAPI32_SESSIONS.
	/// </summary>
	[TestFixture]
	public class TerminalServicesTest
	{
		// id, station, state, user, domain, client, protocol, initial program, working directory, application
		const string Sessions = "1\tConsole\t0\tann\tIXV\t\t0\texplorer.exe\tC:\\Users\\ann\tshell\n2\tRDP-Tcp#3\t4\tbob\tIXV\tPC7\t2\tcmd.exe\tD:\\\t\n";
		/// <summary>
		/// Bob's raw state 4 reads as Disconnected and protocol 2 as RDP. The empty application
		/// name leaves nothing between the last | and the closing space.
		/// </summary>
		const string Bob = "2|RDP-Tcp#3|Disconnected|bob|IXV|PC7|RDP|cmd.exe|D:\\| ";
		/// <summary>
		/// A new GUID for each fixture instance keeps this file name apart from others in the
		/// temporary folder.
		/// </summary>
		string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sessions");

		static string Text(params TerminalSession[] list)
		{
			string text = "";
			foreach (TerminalSession s in list) {
				// ConnectState and ClientProtocolType print as names, not as their raw numbers.
				text += String.Join("|", new string[] {"" + s.SessionId, s.WinStationName, "" + s.ConnectState, s.UserName, s.DomainName, s.ClientName, "" + s.ClientProtocolType, s.InitialProgram, s.WorkingDirectory, s.ApplicationName}) + " ";
			}
			return text;
		}

		[SetUp] public void Write()
		{
			File.WriteAllText(file, Sessions);
			Environment.SetEnvironmentVariable("WTSAPI32_SESSIONS", file);
		}

		/// <summary>
		/// The file is deleted once, after all tests have run; Write only overwrites it.
		/// </summary>
		[TestFixtureTearDown] public void Clean()
		{
			File.Delete(file);
		}

		[Test] public void ListSessions()
		{
			string all = "1|Console|Active|ann|IXV||Console|explorer.exe|C:\\Users\\ann|shell " + Bob;
			Assert.AreEqual(all, Text(TerminalServices.ListSessions()));
			// Naming the local machine gives the same list as the call with no argument.
			Assert.AreEqual(all, Text(TerminalServices.ListSessions(Environment.MachineName)));
		}

		[Test] public void GetSessionData()
		{
			Assert.AreEqual(Bob, Text(TerminalServices.GetSessionData(2)));
		}

		[Test] public void LogoffSession()
		{
			// Logging off session 1 succeeds, and afterwards only Bob's session is listed.
			Assert.IsTrue(TerminalServices.LogoffSession(1));
			Assert.AreEqual(Bob, Text(TerminalServices.ListSessions()));
		}

		[Test] public void UnlistedSession()
		{
			// An id with no session gives null rather than an exception.
			Assert.IsNull(TerminalServices.GetSessionData(9));
		}
	}
}
