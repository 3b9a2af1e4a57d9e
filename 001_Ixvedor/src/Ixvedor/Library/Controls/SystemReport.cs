/*
 * Builds a formatted report of audit data into a docked RichTextBox when the control is
 * constructed. BuildReport reads each section from AuditWrapper.GetInstance(): hardware, CPUs,
 * devices grouped by class, logical disks, network cards, users, groups, operating system,
 * security and software. It writes every line through the Add* helpers, which all end in AddText.
 * AddText always appends at the end of the text, so the report's order is exactly the order of the
 * calls. RtfControl hands the filled box to callers.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using audit;

namespace Ixvedor.Library.Controls
{
	/// <summary>
	/// Shows a formatted report of the audited system.
	/// </summary>
	public class SystemReport : System.Windows.Forms.UserControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Holds the whole report; created in InitializeComponent and filled only through AddText.
		/// </summary>
		private System.Windows.Forms.RichTextBox rtf;

		public SystemReport()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Must follow InitializeComponent, because every helper writes to rtf, which is still
			// null before that call.
			BuildReport();
		}

		private void BuildReport()
		{
			// Hardware

			AddBigTitle("\nSystem REPORT\n");

			AddTitle("Hardware");
			audit.Hardware hardware = AuditWrapper.GetInstance().hardware;
			AddSubtitle("\nMainboard");
			// Unlike AddItem, AddItemText has no empty check, so this line is written even when
			// both values are empty.
			AddItemText(hardware.MainBoardName + " " + hardware.Identifier);
			AddItem("Manufacturer", hardware.MainBoardManufacturer);
			AddItem("Serial number", hardware.MainBoardSerialNumber);
			AddItem("Memory Size", hardware.MemorySize.ToString());
			AddItem("BIOS", hardware.SystemBios + " / " + hardware.SystemBiosDate);
			AddItem("System Manufacturer", hardware.SystemManufacturer);
			AddItem("System Serial number", hardware.SystemSerialNumbar);
			AddItem("Video BIOS", hardware.VideoBios + " / " + hardware.VideoBiosDate);

			AddSubtitle("\nCPU's");
			foreach(audit.Cpu cpu in AuditWrapper.GetInstance().cpus)
			{
				AddItemText("\n" + cpu.Name);
				AddItem("Identifier", cpu.Identifier);
				AddItem("Number", cpu.Number);
				AddItem("Frequency", cpu.Frequency.ToString());
				AddItem("Vendor", cpu.Vendor);
			}
		
			// Devices
			System.Collections.Hashtable allDevices = new System.Collections.Hashtable();
			// Groups the present devices by Class into lists kept in a Hashtable, so each class
			// gets a single subtitle. For example, devices d1 and d3 of class A and d2 of class B
			// give A -> [d1, d3] and B -> [d2].
			foreach (audit.Device device in AuditWrapper.GetInstance().presentDevices)
			{
				if(!allDevices.ContainsKey(device.Class))
				{
					ArrayList devices = new ArrayList();
					devices.Add(device);
					allDevices.Add(device.Class, devices);
				}else
				{
					ArrayList devices = (ArrayList) allDevices[device.Class];
					devices.Add(device);
				}
			}

			// Devices by class
			foreach(string deviceClass in allDevices.Keys)
			{
				// Hashtable keys come out in hash order rather than sorted or insertion order, so
				// the class sections may appear in any order. Devices inside one class keep their
				// presentDevices order.
				AddSubtitle("\n"+deviceClass);
				ArrayList devices = (ArrayList) allDevices[deviceClass];
				foreach(audit.Device device in devices)
				{
					AddItemText("\n" + device.Name);
					AddItem("Description", device.Description);
					AddItem("Driver", device.Driver);
					AddItem("Driver date", device.DriverDate);
					AddItem("Driver version", device.DriverVersion);
					AddItem("Location", device.Location);
					AddItem("Manufacturer", device.Manufacturer);
					AddItem("Physical Name", device.PhysicalDeviceObjectName);
					// The read-only note appears only for YES. Removable and write-once are
					// printed for any value other than NO, so values that are neither YES nor NO
					// are shown too.
					if(device.ReadOnlyDevice == YesNoValue.YES) AddItem(null, "Device is read only");
					if(device.Removable != YesNoValue.NO) AddItem("Removable device", device.Removable.ToString());
					AddItem("Type", device.Type.ToString());
					if(device.WriteOnceMedia != YesNoValue.NO) AddItem("Write once device", device.WriteOnceMedia.ToString());
				}
			}

			// Drives
			AddSubtitle("\nLogical disks");
			foreach(audit.LogicalDisk drive in AuditWrapper.GetInstance().logicalDisks)
			{
				AddItemText("\n" + drive.Name);
				AddItem("Volume name", drive.VolumeName);
				AddItem("Volume S/N", drive.VolumeSerialNumber.ToString());
				// Combines the upper-cased type name with optional READONLY and Unicode flags on a
				// single line.
				AddItem("Disk type", drive.Type.ToString().ToUpper() + (drive.ReadOnly ? " READONLY" : "") + (drive.Unicode ? " Unicode" : ""));
				AddItem("Size", drive.TotalBytes.ToString() + " bytes");
				AddItem("Free to caller", drive.FreeBytesToCaller.ToString() + " bytes");
				AddItem("Free", drive.FreeBytes.ToString() + " bytes");
				AddItem("File system", drive.FileSystemName + (drive.Compressed ? " Compressed" : ""));
				// Each capability flag is printed as a bare line with no caption, and only when it
				// is true.
				if(drive.CaseSensitive) AddItemText("Case sensitive");
				if(drive.CasePreserved) AddItemText("Case preserved");
				if(drive.SupportsSparseFiles) AddItemText("Supports sparse files.");
				if(drive.SupportsReparsePoints) AddItemText("Supports reparse points.");
				if(drive.SupportsNamedStreams) AddItemText("Supports named streams.");
				if(drive.SupportsFileEncryption) AddItemText("Supports file encryption.");
				if(drive.SupportsFileCompression) AddItemText("Supports file compression.");
				if(drive.SupportsDiskQuotas) AddItemText("Supports disk quotas.");
				if(drive.PersistentAcls) AddItemText("Has persistent ACL's.");

				AddItem("Maximum component length", drive.MaximumComponentLength.ToString());
			}
		
			// Network cards
			AddSubtitle("\nNetwork cards");
			foreach(audit.NetCard netCard in AuditWrapper.GetInstance().netCards)
			{
				AddItemText("\n" + netCard.Name);
				AddItem("Type", netCard.Type.ToString().ToUpper());
				AddItem("Mac address", netCard.MacAddress);
				AddItem("Description", netCard.Description);
				AddItem("DHCP Enabled", netCard.DhcpEnabled.ToString());
				AddItem("Gateway", netCard.Gateway);
				AddItem("Has WINS", netCard.HaveWins.ToString());
				AddItem("Primary WINS server", netCard.PrimaryWinsServer);
				AddItem("Secondary WINS server", netCard.SecondaryWinsServer);
				// Joins every address as Address/NetMask, separated by three spaces. With no
				// addresses addr stays empty, and AddItem then skips the whole line.
				string addr = "";
				foreach(audit.IpAddress ip in netCard.IpAddresses)
				{
					if(addr.Length > 0) addr += "   ";
					addr += ip.Address + "/" + ip.NetMask;
				}
				AddItem("IP addresses", addr);
			}

			// Users
			AddTitle("Users");
			foreach(audit.User user in AuditWrapper.GetInstance().users)
			{
				AddItemText("\n" + user.Name + (user.Disabled ? " - Disabled" : ""));
				AddItem("Full name", user.FullName);
				// ToLongDateString and ToLongTimeString format with the current culture, so the
				// text depends on the machine's settings.
				AddItem("Account expires", user.AccountExpires.ToLongDateString());
				if(user.AccountsOperator) AddItem(null, "Accounts operator");
				AddItem("Account type", user.accountType.ToString());
				AddItem("User comment", user.Comment);
				if(user.DontRequireKerberosPreauthentication) AddItem(null, "Don't require Kerberos preauthentication");
				if(user.EncryptedTextPasswordAllowed) AddItem(null, "Encrypted text password allowed");
				AddItem("Home directory ", user.HomeDir);
				AddItem("Home directory drive", user.HomeDirDrive);
				AddItem("Home directory required", user.HomeDirRequired.ToString());
				AddItem("Last logon", user.LastLogon.ToLongDateString() + " " + user.LastLogon.ToLongTimeString());
				AddItem("Last logoff", user.LastLogoff.ToLongDateString() + " " + user.LastLogoff.ToLongTimeString());
				AddItem("Logon server", user.LogonServer);
				AddItem("Maximum storage", user.MaxStorage.ToString());
				// Written as Yes/No text; AddItem would drop the line if the description were
				// blank.
				AddItem("Is print operator", (user.PrintOperator ? "Yes" : "No" ));
				AddItem("Privileges", user.privileges.ToString());
				AddItem("Profile", user.Profile);
			}

			// Groups
			AddTitle("Groups");
			foreach(audit.Group group in AuditWrapper.GetInstance().groups)
			{
				AddItemText("\n" + group.Name);
				AddItem("Comment", group.Comment);
			}

			// Software
			AddTitle("Software");
			audit.OperatingSystem operatingSystem = AuditWrapper.GetInstance().operatingSystem;
			AddItemText(operatingSystem.Name);
			if(operatingSystem.WindowsEnterprise) AddItem(null, "Enterprise Edition");
			if(operatingSystem.WindowsPersonal) AddItem(null, "Personal Edition");
			if(operatingSystem.WindowsServer2003WebEdition) AddItem(null, "Windows Server 2003 WebEdition");
			if(operatingSystem.WindowsXPEmbedded) AddItem(null, "Windows XP Embedded");
			if(operatingSystem.BackOfficeSuite) AddItem(null, "BackOffice suite");
			if(operatingSystem.SingleUserTerminalService) AddItem(null, "Single user terminal service");
			if(operatingSystem.SmallBusinessServerRestricted) AddItem(null, "Restricted SmallBusiness Server");
			if(operatingSystem.TerminalServices) AddItem(null, "Terminal Services");
			if(operatingSystem.WindowsDatacenter) AddItem(null, "Windows Data Center");
			AddItem("Description", operatingSystem.Description);
			// The tabs indent the version lines beneath Description. AddItem's caption check trims
			// them, so a caption needs real text to print.
			AddItem("\t\tversion", operatingSystem.MajorVersion.ToString());
			AddItem("\t\tminor version", operatingSystem.MinorVersion.ToString());
			AddItem("\t\tbuild number", operatingSystem.BuildNumber.ToString());
			AddItem("\t\tplatform id", operatingSystem.PlatformId.ToString());
			AddItem("Service pack", operatingSystem.ServicePack);
			AddItem("\t\tversion", operatingSystem.ServicePackMajor.ToString());
			AddItem("\t\tminor version", operatingSystem.ServicePackMinor.ToString());

			audit.Security security = AuditWrapper.GetInstance().security;
			// An empty string is replaced by NONE, because AddItem would otherwise drop the line
			// entirely.
			AddItem("\nAntivirus", security.AntiVirus.Length > 0 ? security.AntiVirus : "NONE");
			AddItem("Firewall", security.Firewall.Length > 0 ? security.Firewall : "NONE");
			AddItem("Automatic Updates Enabled", security.AutomaticUpdatesEnabled ? "Yes" : "No");

			AddSubtitle("Installed programs");
			foreach(audit.Software soft in AuditWrapper.GetInstance().software)
			{
				// The leading newline in the caption puts a blank line before each program.
				// AddItem's Trim-based caption check ignores it.
				AddItem("\nProgram", soft.Name);
				AddItem("Version", soft.Version);
				AddItem("Publisher", soft.Publisher);
			}
		}

		/// <summary>
		/// Collapses the selection to the end of the text, sets font, colours and alignment on that
		/// empty selection, and then inserts the caption. The inserted text takes on the formatting
		/// that was set first. Setting the text before the formatting would leave the new caption
		/// with whatever style was already at the end.
		/// </summary>
		private void AddText(string caption, Color color, Color backcolor, bool bold, bool italic, float size, HorizontalAlignment alignment)
		{
			rtf.Select(rtf.TextLength, 0);
			FontStyle style = FontStyle.Regular;
			// When bold is false the style stays Regular; italic is then ORed in, so bold and
			// italic together give Bold|Italic.
			if(bold) style = FontStyle.Bold;
			if(italic) style |= FontStyle.Italic;
			Font font = new Font(rtf.Font.FontFamily, size, style);
			rtf.SelectionFont = font;
			rtf.SelectionColor = color;
			rtf.SelectionBackColor = backcolor;
			rtf.SelectionAlignment = alignment;
			rtf.SelectedText = caption;
			// Forces rtf to repaint after each piece of text is added.
			rtf.Update();
		}

		private void AddItem(string caption, string description)
		{
			// Skips the whole item when the description is null or whitespace. A null or blank
			// caption prints the description alone, which BuildReport uses for flag-only lines.
			if(description == null || description.Trim().Length == 0) return;
			if(caption != null && caption.Trim().Length > 0)
			{
				// The caption is drawn one point smaller than the base font and in black, while
				// the value uses the base size in navy.
				AddText(caption + ": ", Color.Black, Color.White, true, false, rtf.Font.Size-1, HorizontalAlignment.Left);
			}
			AddText(description + " \n", Color.Navy, Color.White, true, false, rtf.Font.Size, HorizontalAlignment.Left);
		}

		private void AddItemText(string caption)
		{
			// Trims only spaces, so a leading "\n" survives and gives a blank line before each
			// entry name.
			AddText(caption.Trim(new char[] {' '}) + " \n", Color.Navy, Color.White, true, false, rtf.Font.Size, HorizontalAlignment.Left);
		}

		private void AddBigTitle(string caption)
		{
			// Title sizes step down from base+6 to base+4 to base+2 for the big title, title and
			// subtitle.
			AddText(caption + " \n", Color.Blue, Color.White, true, false, rtf.Font.Size + 6, HorizontalAlignment.Center);
		}

		private void AddTitle(string caption)
		{
			AddText(caption + " \n", Color.DarkBlue, Color.White, true, false, rtf.Font.Size + 4, HorizontalAlignment.Center);
		}

		private void AddSubtitle(string caption)
		{
			AddText(caption + " \n", Color.DarkGray, Color.White, true, true, rtf.Font.Size + 2, HorizontalAlignment.Center);
		}

		/// <summary>
		/// Lets a caller reach the filled box, for example to copy or save its content.
		/// </summary>
		public RichTextBox RtfControl
		{
			get
			{
				return rtf;
			}
		}



		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the designer container is disposed here. rtf is disposed by base.Dispose along
			// with the other child controls.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.rtf = new System.Windows.Forms.RichTextBox();
			this.SuspendLayout();
			// 
			// rtf
			// 
			this.rtf.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rtf.Location = new System.Drawing.Point(0, 0);
			this.rtf.Name = "rtf";
			this.rtf.Size = new System.Drawing.Size(471, 325);
			this.rtf.TabIndex = 0;
			this.rtf.Text = "";
			// 
			// SystemReport
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.rtf);
			this.Name = "SystemReport";
			this.Size = new System.Drawing.Size(471, 325);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
