// A stand-in for System.Management, Windows' WMI, which this machine lacks; only the members that
// SystemInfo (004) calls. Win32_LogonSession is served from this Linux machine's process sessions,
// read when asked: a session whose leader still runs, LogonId its id, LogonType Interactive (2)
// when the leader has a terminal, else Service (5), StartTime the leader's start as a DMTF string.
// Its Win32_UserAccount is the leader's user, its Win32_SessionProcess the processes of the
// session, each a Win32_Process whose Terminate ends it, or gives 2 when it may not.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
	/// <summary>
	/// "SELECT * FROM class", with an optional "WHERE property = 'value'".
	/// </summary>
	public class SelectQuery
	{
		internal string ClassName, Property, Value;

		public SelectQuery(string query)
		{
			Match m = Regex.Match(query, @"FROM\s+(\w+)(?:\s+WHERE\s+(\w+)\s*=\s*'([^']*)')?", RegexOptions.IgnoreCase);
			ClassName = m.Groups[1].Value;
			Property = m.Groups[2].Value;
			Value = m.Groups[3].Value;
		}
	}

	public class ManagementObjectSearcher
	{
		SelectQuery query;

		public ManagementObjectSearcher(SelectQuery query)
		{
			this.query = query;
		}

		public ManagementObjectCollection Get()
		{
			List<ManagementObject> found = new List<ManagementObject>();
			if (query.ClassName != "Win32_LogonSession")
				return new ManagementObjectCollection(found);
			long boot = long.Parse(Regex.Match(File.ReadAllText("/proc/stat"), @"btime (\d+)").Groups[1].Value);
			foreach (string[] stat in ManagementObject.Processes())
			{
				// A session is listed once, by its leader, whose id is the session's.
				if (stat[0] != stat[4])
					continue;
				ManagementObject session = ManagementObject.LogonSession(stat, boot);
				if (query.Property.Length == 0 || Convert.ToString(session.Properties[query.Property].Value) == query.Value)
					found.Add(session);
			}
			return new ManagementObjectCollection(found);
		}
	}

	public class ManagementObjectCollection : IEnumerable
	{
		List<ManagementObject> objects;

		internal ManagementObjectCollection(List<ManagementObject> objects)
		{
			this.objects = objects;
		}

		public int Count
		{
			get { return objects.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			return objects.GetEnumerator();
		}
	}

	public class PropertyData
	{
		public object Value;
	}

	public class PropertyDataCollection
	{
		internal Dictionary<string, PropertyData> properties = new Dictionary<string, PropertyData>();

		public PropertyData this[string name]
		{
			get { return properties[name]; }
		}
	}

	public class ManagementObject
	{
		readonly string path;
		readonly PropertyDataCollection properties = new PropertyDataCollection();

		/// <summary>
		/// Binds the object of a path such as Win32_Process.Handle="42".
		/// </summary>
		public ManagementObject(string path)
		{
			this.path = path;
		}

		ManagementObject(string path, params object[] namesAndValues)
		{
			this.path = path;
			for (int i = 0; i < namesAndValues.Length; i += 2)
			{
				PropertyData data = new PropertyData();
				data.Value = namesAndValues[i + 1];
				properties.properties[(string)namesAndValues[i]] = data;
			}
		}

		public PropertyDataCollection Properties
		{
			get { return properties; }
		}

		string Key
		{
			get { return Regex.Match(path, "\"(.*)\"").Groups[1].Value; }
		}

		/// <summary>
		/// The fields of /proc/pid/stat of each running process, from the pid on, the name left out:
		/// pid, state, parent, group, session, terminal, ...
		/// </summary>
		internal static IEnumerable<string[]> Processes()
		{
			foreach (string dir in Directory.GetDirectories("/proc"))
			{
				string[] stat;
				try
				{
					string text = File.ReadAllText(dir + "/stat");
					stat = (Path.GetFileName(dir) + text.Substring(text.LastIndexOf(')') + 1)).Split(' ');
				}
				catch (Exception)
				{
					continue;
				}
				if (stat[1] != "Z")
					yield return stat;
			}
		}

		/// <param name="boot">The boot time, in seconds since 1970</param>
		internal static ManagementObject LogonSession(string[] stat, long boot)
		{
			// Start ticks are hundredths of a second since boot.
			DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(boot + long.Parse(stat[20]) / 100.0).ToLocalTime();
			int offset = (int)TimeZone.CurrentTimeZone.GetUtcOffset(start).TotalMinutes;
			string dmtf = start.ToString("yyyyMMddHHmmss.ffffff") + (offset < 0 ? "-" : "+") + Math.Abs(offset).ToString("000");
			return new ManagementObject("Win32_LogonSession.LogonId=\"" + stat[0] + "\"",
				"LogonId", stat[0], "LogonType", stat[5] == "0" ? 5u : 2u, "StartTime", dmtf);
		}

		/// <summary>
		/// A session's Win32_UserAccount: its leader's user, named by /etc/passwd.
		/// </summary>
		public ManagementObjectCollection GetRelated(string relatedClass)
		{
			List<ManagementObject> found = new List<ManagementObject>();
			string uid = null, name = "";
			if (relatedClass == "Win32_UserAccount")
				try
				{
					uid = Regex.Match(File.ReadAllText("/proc/" + Key + "/status"), @"Uid:\s+(\d+)").Groups[1].Value;
				}
				catch (Exception)
				{
					// The leader has ended: the session has no account.
				}
			if (uid != null)
			{
				foreach (string line in File.ReadAllLines("/etc/passwd"))
				{
					string[] fields = line.Split(':');
					if (fields.Length > 2 && fields[2] == uid)
						name = fields[0];
				}
				found.Add(new ManagementObject("Win32_UserAccount.Name=\"" + name + "\"", "Caption", name, "Name", name, "SID", uid));
			}
			return new ManagementObjectCollection(found);
		}

		/// <summary>
		/// A session's Win32_SessionProcess: one for each process of the session, its Dependent the
		/// path of the process.
		/// </summary>
		public ManagementObjectCollection GetRelationships(string relationshipClass)
		{
			List<ManagementObject> found = new List<ManagementObject>();
			if (relationshipClass == "Win32_SessionProcess")
				foreach (string[] stat in Processes())
					if (stat[4] == Key)
						found.Add(new ManagementObject("Win32_SessionProcess", "Antecedent", path, "Dependent", "Win32_Process.Handle=\"" + stat[0] + "\""));
			return new ManagementObjectCollection(found);
		}

		/// <summary>
		/// Terminate of a Win32_Process ends it; 0 comes back, or 2 (access denied) when the process
		/// may not be ended, as WMI reports it.
		/// </summary>
		public object InvokeMethod(string methodName, object[] args)
		{
			if (methodName != "Terminate")
				throw new NotSupportedException(methodName);
			try
			{
				Process.GetProcessById(int.Parse(Key)).Kill();
			}
			catch (Win32Exception)
			{
				return 2u;
			}
			return 0u;
		}
	}
}
