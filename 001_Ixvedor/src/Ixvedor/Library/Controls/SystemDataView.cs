/*
 * Fills a two-pane view with audit data and shows the details of whichever tree node the user
 * picks. The constructor reads device, CPU, hardware, user, group, OS, patch, security and
 * software data from AuditWrapper.GetInstance() and builds the tree once, storing each audit
 * object in its node's Tag. A mouse click or the Enter key passes a node to ProcessNode, which
 * clears the read-only rich text box and picks the OutputObject overload that matches the Tag's
 * type. Each overload writes a heading and label/value lines through AddName and AddItem, which
 * append formatted runs to the end of the box through AddText.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using audit;

namespace Ixvedor.Library.Controls
{
	public partial class SystemDataView : UserControl
	{
		/// <summary>
		/// Adds the root nodes in a fixed order: All devices, CPU's, Hardware, Present devices,
		/// Users, Groups, OS, Patches, Security, Software. The whole tree is built here and is not
		/// refreshed later.
		/// </summary>
		public SystemDataView()
		{
			InitializeComponent();
			// Lets the user open a link that appears in the detail text, such as the one in the
			// Help line.
			this.theDataView.LinkClicked += new LinkClickedEventHandler(this.OnLinkClicked);
			
			TreeNode tn = new TreeNode("All devices");
			theTreeView.Nodes.Add(tn);

			// Each element is cast to Device in the foreach, so an element of any other type
			// throws InvalidCastException and stops the constructor.
			Array devices = AuditWrapper.GetInstance().allDevices;
			foreach (Device dev in devices)
			{
				// The string indexer of TreeNodeCollection finds a child by its Name key and
				// returns null when there is none. For example, two devices of class "Disk" share
				// one group node: the first device creates it and the second finds it.
				TreeNode groupNode = tn.Nodes[dev.Class];
				if (groupNode == null)
				{
					groupNode = new TreeNode(dev.Class);
					// Setting Name is what lets the indexer above find this group again. The Text
					// alone would not match.
					groupNode.Name = dev.Class;
					tn.Nodes.Add(groupNode);
				}
				TreeNode dnode = new TreeNode(dev.Name);
				groupNode.Nodes.Add(dnode);
				// The Tag is what ProcessNode reads later. Group and root nodes have no Tag, so
				// clicking them shows the placeholder text.
				dnode.Tag = dev;
			}

			tn = new TreeNode("CPU's");
			theTreeView.Nodes.Add(tn);
			Array cpus = AuditWrapper.GetInstance().cpus;
			foreach (Cpu c in cpus)
			{
				TreeNode cnode = new TreeNode(c.Name);
				tn.Nodes.Add(cnode);
				cnode.Tag = c;
			}

			tn = new TreeNode("Hardware");
			theTreeView.Nodes.Add(tn);
			// Hardware, OS and Security are single objects, so their root node carries the Tag
			// itself and has no children.
			tn.Tag = AuditWrapper.GetInstance().hardware;

			tn = new TreeNode("Present devices");
			theTreeView.Nodes.Add(tn);

			devices = AuditWrapper.GetInstance().presentDevices;
			foreach (Device dev in devices)
			{
				TreeNode groupNode = tn.Nodes[dev.Class];
				if (groupNode == null)
				{
					groupNode = new TreeNode(dev.Class);
					groupNode.Name = dev.Class;
					tn.Nodes.Add(groupNode);
				}
				TreeNode devnode = new TreeNode(dev.Name);
				groupNode.Nodes.Add(devnode);
				devnode.Tag = dev;
			}

			tn = new TreeNode("Users");
			theTreeView.Nodes.Add(tn);
			Array users = AuditWrapper.GetInstance().users;
			foreach (User u in users)
			{
				TreeNode unode = new TreeNode(u.Name);
				tn.Nodes.Add(unode);
				unode.Tag = u;
			}

			tn = new TreeNode("Groups");
			theTreeView.Nodes.Add(tn);
			Array groups = AuditWrapper.GetInstance().groups;
			foreach (Group grp in groups)
			{
				TreeNode gnode = new TreeNode(grp.Name);
				tn.Nodes.Add(gnode);
				gnode.Tag = grp;
			}


			tn = new TreeNode("OS");
			theTreeView.Nodes.Add(tn);
			tn.Tag = AuditWrapper.GetInstance().operatingSystem;

			tn = new TreeNode("Patches");
			theTreeView.Nodes.Add(tn);

			Array patches = AuditWrapper.GetInstance().patches;
			foreach (Patch pch in patches)
			{
				// Patches are grouped by Category, using the same Name-key lookup as the device
				// classes.
				TreeNode groupNode = tn.Nodes[pch.Category];
				if (groupNode == null)
				{
					groupNode = new TreeNode(pch.Category);
					groupNode.Name = pch.Category;
					tn.Nodes.Add(groupNode);
				}
				TreeNode pchnode = new TreeNode(pch.Name);
				groupNode.Nodes.Add(pchnode);
				pchnode.Tag = pch;
			}

			tn = new TreeNode("Security");
			theTreeView.Nodes.Add(tn);
			tn.Tag = AuditWrapper.GetInstance().security;

			tn = new TreeNode("Software");
			theTreeView.Nodes.Add(tn);
			Array software = AuditWrapper.GetInstance().software;
			foreach (Software sft in software)
			{
				TreeNode snode = new TreeNode(sft.Name);
				tn.Nodes.Add(snode);
				snode.Tag = sft;
			}

		}
		/// <summary>
		/// Passes the clicked link text unchanged to Process.Start.
		/// </summary>
		void OnLinkClicked(object sender, LinkClickedEventArgs e)
		{
			Process.Start(e.LinkText);
		}

		/// <summary>
		/// Empties the text box and the tree before running the inherited Dispose(true) path, which
		/// also disposes the designer's components container.
		/// </summary>
		public new void Dispose()
		{
			theDataView.Clear();
			theTreeView.Nodes.Clear();
			Dispose(true);
		}

		private void theTreeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			ProcessNode(e.Node);
		}

		/// <summary>
		/// Clears the text box first, so each selection replaces the previous details instead of
		/// adding to them.
		/// </summary>
		private void ProcessNode(TreeNode n)
		{
			object o = n.Tag;
			this.theDataView.Clear();

			if (o != null)
			{
				this.theDataView.Clear();

				// The checks compare exact runtime types, so an object of a type derived from one
				// of these matches no branch and shows only the Help line.
				if (o.GetType() == typeof(Device))
					OutputObject((Device)o);

				if (o.GetType() == typeof(User))
					OutputObject((User)o);

				if (o.GetType() == typeof(Group))
					OutputObject((Group)o);

				if (o.GetType() == typeof(audit.OperatingSystem))
					OutputObject((audit.OperatingSystem)o);

				if (o.GetType() == typeof(Patch))
					OutputObject((Patch)o);

				if (o.GetType() == typeof(Security))
					OutputObject((Security)o);

				if (o.GetType() == typeof(Software))
					OutputObject((Software)o);

				if (o.GetType() == typeof(Cpu))
					OutputObject((Cpu)o);

				if (o.GetType() == typeof(Hardware))
					OutputObject((Hardware)o);

				// Appended after the details of any tagged object, including one whose type
				// matched no branch.
				AddItem("Help", "For more informations visit : http://www.sysinfo.example");
			}
			else
			{
				// Shown for root and group nodes that have no Tag.
				AddName("System detail view");
				AddItem(null, "Please click on the last level items in the left panel to get info about them.");
			}
		}

		/// <summary>
		/// AddItem drops any value that is null or whitespace, so devices with fewer known
		/// properties produce shorter listings.
		/// </summary>
		private string OutputObject(Device dev)
		{

			AddName(dev.Name);
			AddItem("Description", dev.Description);
			AddItem("Driver", dev.Driver);
			AddItem("Driver date", dev.DriverDate);
			AddItem("Driver version", dev.DriverVersion);
			AddItem("Location", dev.Location);
			AddItem("Manufacturer", dev.Manufacturer);
			AddItem("Physical Name", dev.PhysicalDeviceObjectName);
			if (dev.ReadOnlyDevice == YesNoValue.YesValue) AddItem(null, "Device is read only");
			// Removable and WriteOnceMedia are shown only when defined, while a read-only device
			// shows a bare line only when the value is YesValue.
			if (dev.Removable != YesNoValue.UndefinedValue) AddItem("Removable device", dev.Removable.ToString());
			AddItem("Type", dev.Type.ToString());
			if (dev.WriteOnceMedia != YesNoValue.UndefinedValue) AddItem("Write once device", dev.WriteOnceMedia.ToString());

			return null;
		}

		private string OutputObject(User usr)
		{
			// A disabled account is marked in the heading itself rather than on a separate line.
			AddName(usr.Name + (usr.Disabled == true ? " - Disabled" : ""));
			AddItem("Full name", usr.FullName);
			AddItem("Account expires", usr.AccountExpires.ToLongDateString());
			if (usr.AccountsOperator == true) AddItem(null, "Accounts operator");
			AddItem("Account type", usr.accountType.ToString());
			AddItem("User comment", usr.Comment);
			if (usr.DontRequireKerberosPreauthentication == true) AddItem(null, "Don't require Kerberos preauthentication");
			if (usr.EncryptedTextPasswordAllowed == true) AddItem(null, "Encrypted text password allowed");
			AddItem("Home directory ", usr.HomeDir);
			AddItem("Home directory drive", usr.HomeDirDrive);
			AddItem("Home directory required", usr.HomeDirRequired.ToString());
			// The logon and logoff lines show date and time, while the expiry line above shows
			// only the date.
			AddItem("Last logon", usr.LastLogon.ToLongDateString() + " " + usr.LastLogon.ToLongTimeString());
			AddItem("Last logoff", usr.LastLogoff.ToLongDateString() + " " + usr.LastLogoff.ToLongTimeString());
			AddItem("Logon server", usr.LogonServer);
			AddItem("Maximum storage", usr.MaxStorage.ToString());
			AddItem("Is print operator", usr.PrintOperator == true ? "Yes" : "No");
			AddItem("Privileges", usr.privileges.ToString());
			AddItem("Profile", usr.Profile);

			return null;
		}

		private string OutputObject(Group grp)
		{
			AddName(grp.Name);
			AddItem("Comment", grp.Comment);

			return null;
		}

		private string OutputObject(audit.OperatingSystem os)
		{
			AddName(os.Name);
			if (os.WindowsEnterprise == true) AddItem(null, "Enterprise Edition");
			if (os.WindowsPersonal == true) AddItem(null, "Personal Edition");
			if (os.WindowsServer2003WebEdition == true) AddItem(null, "Windows Server 2003 WebEdition");
			if (os.WindowsXPEmbedded == true) AddItem(null, "Windows XP Embedded");
			if (os.BackOfficeSuite == true) AddItem(null, "BackOffice suite");
			if (os.SingleUserTerminalService == true) AddItem(null, "Single user terminal service");
			if (os.SmallBusinessServerRestricted == true) AddItem(null, "Restricted SmallBusiness Server");
			if (os.TerminalServices == true) AddItem(null, "Terminal Services");
			if (os.WindowsDatacenter == true) AddItem(null, "Windows Data Center");
			AddItem("Description", os.Description);
			// The leading tabs make these lines read as sub-items of the Description line above
			// them. The service pack lines below use the same layout.
			AddItem("\t\tversion", os.MajorVersion.ToString());
			AddItem("\t\tminor version", os.MinorVersion.ToString());
			AddItem("\t\tbuild number", os.BuildNumber.ToString());
			AddItem("\t\tplatform id", os.PlatformId.ToString());
			AddItem("Service pack", os.ServicePack);
			AddItem("\t\tversion", os.ServicePackMajor.ToString());
			AddItem("\t\tminor version", os.ServicePackMinor.ToString());
			return null;
		}

		private string OutputObject(Patch pch)
		{
			AddName(pch.Name);
			AddItem("Description", pch.Description);
			AddItem("\t\tversion", pch.ServicePackOrVersion);

			return null;
		}

		/// <summary>
		/// Security has no name, so its listing starts directly with the items and has no heading.
		/// </summary>
		private string OutputObject(Security sec)
		{
			AddItem("Antivirus", sec.AntiVirus);
			AddItem("Firewall", sec.Firewall);
			AddItem("Automatic Updates Enabled", sec.AutomaticUpdatesEnabled ? "Yes" : "No");

			return null;
		}

		private string OutputObject(Software sft)
		{
			AddName(sft.Name);
			AddItem("version", sft.Version);
			AddItem("Publisher", sft.Publisher);

			return null;
		}

		private string OutputObject(Cpu cpu)
		{
			AddName(cpu.Name);
			AddItem("Identifier", cpu.Identifier);
			AddItem("Number", cpu.Number);
			AddItem("Frequency", cpu.Frequency.ToString());
			AddItem("Vendor", cpu.Vendor);

			return null;
		}

		private string OutputObject(Hardware hdv)
		{
			AddName(hdv.MainBoardName + " " + hdv.Identifier);
			AddItem("Manufacturer", hdv.MainBoardManufacturer);
			AddItem("Serial number", hdv.MainBoardSerialNumber);
			AddItem("Memory Size", hdv.MemorySize.ToString());
			AddItem("BIOS", hdv.SystemBios + " / " + hdv.SystemBiosDate);
			AddItem("System Manufacturer", hdv.SystemManufacturer);
			AddItem("System Serial number", hdv.SystemSerialNumbar);
			AddItem("Video BIOS", hdv.VideoBios + " / " + hdv.VideoBiosDate);

			return null;
		}

		private void AddText(string caption)
		{
			AddText(caption, this.theDataView.ForeColor, this.theDataView.BackColor, false, false, theDataView.Font.Size);
		}

		private void AddText(string caption, Color color, Color backcolor)
		{
			AddText(caption, color, backcolor, false, false, theDataView.Font.Size);
		}

		/// <summary>
		/// Inserts text at the end of the box with its own font and colours. Bold and italic are
		/// combined with a bitwise OR, so both flags give bold italic.
		/// </summary>
		private void AddText(string caption, Color color, Color backcolor, bool bold, bool italic, float size)
		{
			// An empty selection at TextLength places the caret at the end. The formatting set
			// next then applies only to the text inserted through SelectedText, and earlier runs
			// keep their own style.
			this.theDataView.Select(this.theDataView.TextLength, 0);
			FontStyle style = FontStyle.Regular;
			if (bold == true)
				style = FontStyle.Bold;
			if (italic == true)
				style |= FontStyle.Italic;
			Font f = new Font(this.theDataView.Font.FontFamily, size, style);
			this.theDataView.SelectionFont = f;
			this.theDataView.SelectionColor = color;
			this.theDataView.SelectionBackColor = backcolor;
			this.theDataView.SelectedText = caption;
			// Repaints after each run, so long listings appear as they are written.
			this.theDataView.Update();
		}

		/// <summary>
		/// Writes nothing when the description is null or blank. A blank caption writes only the
		/// value. Labels are one point smaller than the box font, and values are full size in navy,
		/// so with a 10-point font the labels are 9 pt.
		/// </summary>
		private void AddItem(string caption, string description)
		{
			if(description != null && description.Trim().Length > 0)
			{
				if(caption != null && caption.Trim().Length > 0)
					AddText(caption + ": ", Color.Black, Color.White,	true, false, theDataView.Font.Size - 1);
				
				AddText(description + " \n", Color.Navy, Color.White, true, false, theDataView.Font.Size);
			}

		}

		/// <summary>
		/// Headings are four points larger than the box font and are followed by a blank line, so a
		/// 10-point box gives 14-point green headings.
		/// </summary>
		private void AddName(string caption)
		{
			AddText(caption + " \n\n", Color.DarkGreen, Color.White, true, false, theDataView.Font.Size + 4);
		}

		/// <summary>
		/// Enter ('\r') shows the selected node, so the tree can be used without a mouse.
		/// </summary>
		void OnTreeViewKeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r')
				ProcessNode(this.theTreeView.SelectedNode);
		}

	}
}
