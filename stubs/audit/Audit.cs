// Stand-in for the audit library (namespace audit): the system audit read by SystemDataView and
// SystemReport, filled from this Linux machine (/sys, /proc, /etc, dpkg, DriveInfo, NetworkInterface).
// Only the members those two read; what the machine has nothing for keeps its default.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace audit
{
	public sealed class YesNoValue
	{
		public static readonly YesNoValue YesValue = new YesNoValue("Yes"), NO = new YesNoValue("No"),
			UndefinedValue = new YesNoValue("Undefined"), YES = YesValue;
		private string name;
		private YesNoValue(string name) { this.name = name; }
		public override string ToString() { return name; }
	}

	public class Device
	{
		public string Class, Name, Description, Driver, DriverDate, DriverVersion, Location, Manufacturer,
			PhysicalDeviceObjectName, Type;
		public YesNoValue ReadOnlyDevice = YesNoValue.UndefinedValue, Removable = YesNoValue.UndefinedValue,
			WriteOnceMedia = YesNoValue.UndefinedValue;
	}

	public class Cpu { public string Name, Identifier, Number, Vendor; public int Frequency; }

	public class Hardware
	{
		public string MainBoardName, Identifier, MainBoardManufacturer, MainBoardSerialNumber, SystemBios,
			SystemBiosDate, SystemManufacturer, SystemSerialNumbar, VideoBios, VideoBiosDate;
		public long MemorySize;
	}

	public class User
	{
		public string Name, FullName, Comment, HomeDir, HomeDirDrive, LogonServer, Profile, accountType, privileges;
		public bool Disabled, AccountsOperator, DontRequireKerberosPreauthentication, EncryptedTextPasswordAllowed,
			HomeDirRequired, PrintOperator;
		public DateTime AccountExpires, LastLogon, LastLogoff;
		public long MaxStorage;
	}

	public class Group { public string Name, Comment; }

	public class OperatingSystem
	{
		public string Name, Description, ServicePack;
		public bool WindowsEnterprise, WindowsPersonal, WindowsServer2003WebEdition, WindowsXPEmbedded, BackOfficeSuite,
			SingleUserTerminalService, SmallBusinessServerRestricted, TerminalServices, WindowsDatacenter;
		public int MajorVersion, MinorVersion, BuildNumber, PlatformId, ServicePackMajor, ServicePackMinor;
	}

	public class Patch { public string Name, Category, Description, ServicePackOrVersion; }

	public class Security { public string AntiVirus = "", Firewall = ""; public bool AutomaticUpdatesEnabled; }

	public class Software { public string Name, Version, Publisher; }

	public class LogicalDisk
	{
		public string Name, VolumeName, FileSystemName;
		public DriveType Type;
		public long VolumeSerialNumber, TotalBytes, FreeBytesToCaller, FreeBytes, MaximumComponentLength;
		public bool ReadOnly, Unicode, Compressed, CaseSensitive, CasePreserved, SupportsSparseFiles,
			SupportsReparsePoints, SupportsNamedStreams, SupportsFileEncryption, SupportsFileCompression,
			SupportsDiskQuotas, PersistentAcls;
	}

	public class IpAddress { public string Address, NetMask; }

	public class NetCard
	{
		public string Name, MacAddress, Description, Gateway, PrimaryWinsServer, SecondaryWinsServer;
		public NetworkInterfaceType Type;
		public bool DhcpEnabled, HaveWins;
		public IpAddress[] IpAddresses = new IpAddress[0];
	}

	/// <summary>The audit is taken once, on the first GetInstance.</summary>
	public class AuditWrapper
	{
		private static AuditWrapper instance;
		public Device[] allDevices, presentDevices;
		public Cpu[] cpus;
		public Hardware hardware = new Hardware();
		public User[] users;
		public Group[] groups;
		public OperatingSystem operatingSystem = new OperatingSystem();
		public Patch[] patches;
		public Security security = new Security();
		public Software[] software;
		public LogicalDisk[] logicalDisks;
		public NetCard[] netCards;

		public static AuditWrapper GetInstance()
		{
			if (instance == null)
				instance = new AuditWrapper();
			return instance;
		}

		private static string Read(string path)
		{
			try { return File.ReadAllText(path).Trim(); }
			catch (Exception) { return null; }
		}

		/// <summary>The value of "key" in lines "key=value" or "key : value", or null.</summary>
		private static string Key(string text, string key, char sep)
		{
			if (text != null)
				foreach (string line in text.Split('\n'))
				{
					int i = line.IndexOf(sep);
					if (i > 0 && line.Substring(0, i).Trim() == key)
						return line.Substring(i + 1).Trim().Trim('"');
				}
			return null;
		}

		private static string[] Lines(string path)
		{
			try { return File.ReadAllLines(path); }
			catch (Exception) { return new string[0]; }
		}

		private AuditWrapper()
		{
			// Devices: /sys/class/<class>/<name>; those with a device link are backed by present hardware.
			ArrayList all = new ArrayList(), present = new ArrayList();
			foreach (string c in Directory.Exists("/sys/class") ? Directory.GetFileSystemEntries("/sys/class") : new string[0])
				foreach (string e in Directory.GetFileSystemEntries(c))
				{
					Device d = new Device();
					d.Class = Path.GetFileName(c);
					d.Name = Path.GetFileName(e);
					string ev = Read(e + "/uevent"), dev = Read(e + "/device/uevent");
					d.Type = Key(ev, "DEVTYPE", '=') ?? d.Class;
					if (Key(ev, "DEVNAME", '=') != null) d.PhysicalDeviceObjectName = "/dev/" + Key(ev, "DEVNAME", '=');
					d.Description = Read(e + "/device/model") ?? Read(e + "/name");
					d.Manufacturer = Read(e + "/device/vendor");
					d.Driver = Key(dev, "DRIVER", '=');
					if (d.Driver != null) d.DriverVersion = Read("/sys/module/" + d.Driver + "/version");
					d.Location = Key(dev, "PCI_SLOT_NAME", '=') ?? Key(dev, "MODALIAS", '=');
					string s = Read(e + "/removable");
					if (s != null) d.Removable = s == "1" ? YesNoValue.YES : YesNoValue.NO;
					s = Read(e + "/ro");
					if (s != null) d.ReadOnlyDevice = s == "1" ? YesNoValue.YES : YesNoValue.NO;
					all.Add(d);
					if (Directory.Exists(e + "/device")) present.Add(d);
				}
			allDevices = (Device[])all.ToArray(typeof(Device));
			presentDevices = (Device[])present.ToArray(typeof(Device));

			ArrayList list = new ArrayList();
			foreach (string block in (Read("/proc/cpuinfo") ?? "").Split(new string[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries))
			{
				Cpu cpu = new Cpu();
				cpu.Number = Key(block, "processor", ':');
				cpu.Name = Key(block, "model name", ':');
				cpu.Vendor = Key(block, "vendor_id", ':');
				cpu.Identifier = "Family " + Key(block, "cpu family", ':') + " Model " + Key(block, "model", ':')
					+ " Stepping " + Key(block, "stepping", ':');
				double mhz;
				if (double.TryParse(Key(block, "cpu MHz", ':'), NumberStyles.Float, CultureInfo.InvariantCulture, out mhz))
					cpu.Frequency = (int)mhz;
				list.Add(cpu);
			}
			cpus = (Cpu[])list.ToArray(typeof(Cpu));

			string dmi = "/sys/class/dmi/id/";
			hardware.MainBoardName = Read(dmi + "board_name");
			hardware.Identifier = Read(dmi + "product_name");
			hardware.MainBoardManufacturer = Read(dmi + "board_vendor");
			hardware.MainBoardSerialNumber = Read(dmi + "board_serial");
			hardware.SystemBios = Read(dmi + "bios_version");
			hardware.SystemBiosDate = Read(dmi + "bios_date");
			hardware.SystemManufacturer = Read(dmi + "sys_vendor");
			hardware.SystemSerialNumbar = Read(dmi + "product_serial");
			string mem = Key(Read("/proc/meminfo"), "MemTotal", ':');
			if (mem != null) hardware.MemorySize = long.Parse(mem.Split(' ')[0]) * 1024;

			list.Clear();
			foreach (string line in Lines("/etc/passwd"))
			{
				string[] f = line.Split(':');
				if (f.Length < 7) continue;
				User u = new User();
				u.Name = f[0];
				u.Comment = f[4];
				u.FullName = f[4].Split(',')[0];
				u.HomeDir = f[5];
				u.Profile = f[6];
				u.Disabled = f[6].EndsWith("nologin") || f[6].EndsWith("false");
				u.accountType = int.Parse(f[2]) < 1000 ? "System" : "Normal";
				u.privileges = f[2] == "0" ? "Administrator" : "User";
				list.Add(u);
			}
			users = (User[])list.ToArray(typeof(User));

			list.Clear();
			foreach (string line in Lines("/etc/group"))
			{
				string[] f = line.Split(':');
				if (f.Length < 4) continue;
				Group g = new Group();
				g.Name = f[0];
				g.Comment = f[3];
				list.Add(g);
			}
			groups = (Group[])list.ToArray(typeof(Group));

			string rel = Read("/etc/os-release");
			operatingSystem.Name = Key(rel, "PRETTY_NAME", '=') ?? Key(rel, "NAME", '=');
			operatingSystem.Description = Read("/proc/version");
			Version v = Environment.OSVersion.Version;
			operatingSystem.MajorVersion = v.Major;
			operatingSystem.MinorVersion = v.Minor;
			operatingSystem.BuildNumber = v.Build;
			operatingSystem.PlatformId = (int)Environment.OSVersion.Platform;

			// Installed packages are the software; those updated by a stable or security release
			// (versions with "debNuM") are the patches, grouped by section.
			list.Clear();
			ArrayList pl = new ArrayList();
			foreach (string p in (Read("/var/lib/dpkg/status") ?? "").Split(new string[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries))
			{
				if (Key(p, "Status", ':') != "install ok installed") continue;
				Software sw = new Software();
				sw.Name = Key(p, "Package", ':');
				sw.Version = Key(p, "Version", ':');
				sw.Publisher = Key(p, "Maintainer", ':');
				list.Add(sw);
				if (Regex.IsMatch(sw.Version, @"deb\d+u\d+"))
				{
					Patch pch = new Patch();
					pch.Name = sw.Name;
					pch.Category = Key(p, "Section", ':') ?? "other";
					pch.Description = Key(p, "Description", ':');
					pch.ServicePackOrVersion = sw.Version;
					pl.Add(pch);
				}
				if (sw.Name == "clamav") security.AntiVirus = sw.Name;
				if (security.Firewall == "" && Array.IndexOf(new string[] { "ufw", "firewalld", "nftables", "iptables" }, sw.Name) >= 0)
					security.Firewall = sw.Name;
				if (sw.Name == "unattended-upgrades") security.AutomaticUpdatesEnabled = true;
			}
			software = (Software[])list.ToArray(typeof(Software));
			patches = (Patch[])pl.ToArray(typeof(Patch));

			list.Clear();
			string[] mounts = Lines("/proc/mounts");
			foreach (DriveInfo di in DriveInfo.GetDrives())
			{
				try
				{
					if (!di.IsReady || di.TotalSize == 0) continue;
					LogicalDisk ld = new LogicalDisk();
					ld.Name = di.Name;
					ld.VolumeName = di.VolumeLabel;
					ld.Type = di.DriveType;
					ld.TotalBytes = di.TotalSize;
					ld.FreeBytesToCaller = di.AvailableFreeSpace;
					ld.FreeBytes = di.TotalFreeSpace;
					ld.FileSystemName = di.DriveFormat;
					foreach (string m in mounts)
					{
						string[] f = m.Split(' ');
						if (f.Length > 3 && f[1] == di.Name) ld.ReadOnly = ("," + f[3] + ",").Contains(",ro,");
					}
					list.Add(ld);
				}
				catch (Exception) { }
			}
			logicalDisks = (LogicalDisk[])list.ToArray(typeof(LogicalDisk));

			list.Clear();
			foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
			{
				NetCard nc = new NetCard();
				nc.Name = ni.Name;
				nc.Type = ni.NetworkInterfaceType;
				nc.Description = ni.Description;
				nc.MacAddress = Read("/sys/class/net/" + ni.Name + "/address");
				ArrayList ips = new ArrayList();
				try
				{
					IPInterfaceProperties ip = ni.GetIPProperties();
					foreach (GatewayIPAddressInformation g in ip.GatewayAddresses)
						nc.Gateway = g.Address.ToString();
					foreach (UnicastIPAddressInformation a in ip.UnicastAddresses)
					{
						if (a.Address.AddressFamily != AddressFamily.InterNetwork) continue;
						IpAddress ia = new IpAddress();
						ia.Address = a.Address.ToString();
						ia.NetMask = a.IPv4Mask == null ? null : a.IPv4Mask.ToString();
						ips.Add(ia);
					}
					nc.DhcpEnabled = ip.GetIPv4Properties().IsDhcpEnabled;
				}
				catch (Exception) { }
				nc.IpAddresses = (IpAddress[])ips.ToArray(typeof(IpAddress));
				list.Add(nc);
			}
			netCards = (NetCard[])list.ToArray(typeof(NetCard));
		}
	}
}
