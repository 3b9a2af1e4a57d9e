namespace Ixvedor.Library.Controls
{
	using System;
	using System.Collections;
	using System.Reflection;
	using System.Windows.Forms;
	using NUnit.Framework;

	[TestFixture]
	public class SystemDataViewTest
	{
		/// <summary>The tree lists the machine's audit; a click on an entry shows it, on a grouping node the hint.</summary>
		[Test] public void TreeAndDetails()
		{
			using (Form f = new Form())
			{
				SystemDataView v = new SystemDataView();
				f.Controls.Add(v);
				f.Show();
				TreeView tree = (TreeView)v.Controls.Find("theTreeView", true)[0];
				RichTextBox box = (RichTextBox)v.Controls.Find("theDataView", true)[0];
				string roots = "";
				foreach (TreeNode n in tree.Nodes) roots += n.Text + ",";
				Assert.AreEqual("All devices,CPU's,Hardware,Present devices,Users,Groups,OS,Patches,Security,Software,", roots);
				Assert.AreEqual(Environment.ProcessorCount, tree.Nodes[1].Nodes.Count);
				Assert.Greater(tree.Nodes[9].Nodes.Count, 0);
				// Each device class is one grouping node: a second node of the same class fails Add.
				Hashtable classes = new Hashtable();
				foreach (TreeNode n in tree.Nodes[0].Nodes) classes.Add(n.Text, n);
				// lo has no DEVTYPE: its Type is its subsystem.
				Click(tree, Find(((TreeNode)classes["net"]).Nodes, "lo"));
				StringAssert.Contains("Type: net", box.Text);
				TreeNode root = Find(tree.Nodes[4].Nodes, "root");
				Click(tree, root);
				StringAssert.Contains("Home directory : /root", box.Text);
				Click(tree, tree.Nodes[2]);
				StringAssert.Contains("Memory Size: ", box.Text);
				Click(tree, tree.Nodes[0].Nodes[0]);
				StringAssert.Contains("Please click on the last level items", box.Text);
			}
		}

		private static TreeNode Find(TreeNodeCollection nodes, string text)
		{
			foreach (TreeNode n in nodes) if (n.Text == text) return n;
			return null;
		}

		private static void Click(TreeView tree, TreeNode node)
		{
			typeof(TreeView).GetMethod("OnNodeMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(tree, new object[] { new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 1, 0, 0) });
		}
	}
}
