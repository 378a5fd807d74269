/*
 * Builds a WPF list of ports under a root heading in one of three forms: check boxes, plain rows
 * with one port highlighted, or radio-style selectable rows. Each populate method walks port
 * numbers upward from 0, merging the ports of two nodes into one row per port number. The chosen
 * form is stored in m_treeType, and GetSelectedPorts reads it to collect either the checked ports
 * or the selected row. UpdateCheckBoxes enables or disables the rows that PopulateTreeAsCheckBoxes
 * built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

using System.Windows.Controls;
using System.Windows;

using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.StdDrive.DPI.Node;

namespace BRIROTO.GUI.Correlation.DpiScreens
{
	public partial class PortSelectTree : UserControl
	{
		private enum TreeType
		{
			Checks,
			None,
			Radio
		}

		/// <summary>
		/// Set by each populate method; it decides how GetSelectedPorts reads the rows.
		/// </summary>
		TreeType m_treeType;

		public PortSelectTree()
		{
			InitializeComponent();
		}

		/// <summary>
		/// A row stays checked only if it was already checked and its port is in selectable with
		/// CanTransfer true. Ports missing from selectable become disabled and unchecked.
		/// </summary>
		public void UpdateCheckBoxes(SortedList<byte, IDpiCanTransferDevice> selectable)
		{
			foreach (ListViewItem item in listView1.Items)
			{
				var cb = item.Content as CheckBox;
				// The root row holds plain text rather than a check box, so it is skipped here.
				if (cb.IsNull())
					continue;

				bool ischecked = cb.IsChecked.Value;
				var enabled = false;
				var port = (byte)item.Tag;
				string tooltip = string.Empty;
				IDpiCanTransferDevice canTransferDevice;

				if (selectable.TryGetValue(port, out canTransferDevice))
				{
					enabled = canTransferDevice.CanTransfer;
					tooltip = canTransferDevice.TransferInfoMessage;
				}

				ischecked &= enabled;

				// An empty message becomes null so that the row gets no tooltip.
				if (string.IsNullOrEmpty(tooltip))
					tooltip = null;

				cb.IsHitTestVisible = enabled;
				cb.Focusable = enabled;
				cb.IsChecked = ischecked;
				item.ToolTip = tooltip;

				cb.Background = enabled ? SystemColors.WindowBrush : SystemColors.ControlDarkBrush;
				cb.Opacity = enabled ? 1.0 : 0.65;
			}
		}

		public void PopulateTreeAsCheckBoxes(IDpiNode node, IDpiNode otherNode, string rootText)
		{
			listView1.Items.Clear();
			m_treeType = TreeType.Checks;

			// Root node
			// Insert root node text
			var root = new ListViewItem { Content = rootText, Focusable = false };
			listView1.Items.Add(root);

			// howmany counts the ports of both nodes, and i rises once for each node holding the
			// current port, so the walk ends at the last occupied port number. Example: node has
			// ports 1 and 3 and otherNode has port 3, so howmany is 3; i reaches 1 at port 1 and 3
			// at port 3, then the loop ends.
			int
				i = 0,
				howmany = node.Ports.Count + otherNode.Ports.Count;
			// Starts at 255 so that the first increment wraps the byte to port 0.
			byte port = 255;

			IDpiDeviceInfoClass pdi;

			while (i < howmany)
			{
				port++;
				DpiPort dp, dpOther;
				node.Ports.TryGetValue(port, out dp);
				otherNode.Ports.TryGetValue(port, out dpOther);

				if (dp != null || dpOther != null)
				{
					// Assemle text for node
					string s = port.ToString() + " ------";
					// The dashes are replaced by family text only when this node's port has device
					// info. A port found only in otherNode keeps its number and dashes.
					if (dp != null)
					{
						i++;
						if (dp.DefaultModule.Data_TryGetValue<IDpiDeviceInfoClass>(out pdi))
							s = string.Format("{0} {1}", port, pdi.FamilyText);
					}
					if (dpOther != null)
					{
						i++;
					}

					ListViewItem item;
					listView1.Items.Add(
						item = new ListViewItem {
							Focusable = false,
							Margin = new Thickness(FontSize * 1.5, 2, 2, 2),
							Content = new CheckBox { Content = s, IsChecked = true }
						});
					// UpdateCheckBoxes and GetSelectedPorts read the port number back from Tag.
					item.Tag = port;
				}
			}
		}

		public List<Byte> GetSelectedPorts()
		{
			var list = new List<Byte>();

			if (m_treeType == TreeType.Checks)
			{
				// Starts at 1 to skip the root row. With TreeType.None the returned list stays
				// empty.
				for (int i = 1; i < listView1.Items.Count; i++)
					if (((CheckBox)((ListViewItem)listView1.Items[i]).Content).IsChecked.GetValueOrDefault())
						list.Add((byte)((ListViewItem)listView1.Items[i]).Tag);
			}
			else if (m_treeType == TreeType.Radio)
			{
				// Returns only the port of the first selected row.
				list.Add((byte)((ListViewItem)listView1.SelectedItems[0]).Tag);
			}

			return list;

		}

		public void PopulateTree(IDpiNode node, IDpiNode otherNode, string rootText, int highlightedPort)
		{
			m_treeType = TreeType.None;

			// Root node
			// Insert root node text
			var root = new ListViewItem { Content = rootText, Focusable = false };
			listView1.Items.Add(root);

			int
				i = 0,
				howmany = node.Ports.Count + otherNode.Ports.Count;
			byte port = 255;

			IDpiDeviceInfoClass pdi;

			while (i < howmany)
			{
				port++;
				DpiPort dp, dpOther;
				node.Ports.TryGetValue(port, out dp);
				otherNode.Ports.TryGetValue(port, out dpOther);

				if (dp != null || dpOther != null)
				{
					// Assemle text for node
					string s = port.ToString() + " ------";
					if (dp != null)
					{
						i++;
						if (dp.DefaultModule.Data_TryGetValue<IDpiDeviceInfoClass>(out pdi))
							s = string.Format("{0} {1}", port, pdi.FamilyText);
					}
					if (dpOther != null)
					{
						i++;
					}

					ListViewItem item = new ListViewItem
						{
							Focusable = false,
							Margin = new Thickness(FontSize * 1.5, 2, 2, 2),
							Content = s
						};
					// The highlighted port gets system highlight colours. Rows in this plain form
					// carry no Tag.
					if (highlightedPort == port)
					{
						item.Foreground = SystemColors.HighlightTextBrush;
						item.Background = SystemColors.HighlightBrush;
					}
					listView1.Items.Add(item);
				}
			}
		}

		public void PopulateTreeAsRadioButtons(IDpiNode node, IDpiNode otherNode, string rootText, IEnumerable<byte> selectablePorts, byte defaultSelection)
		{
			m_treeType = TreeType.Radio;

			listView1.SelectionMode = System.Windows.Controls.SelectionMode.Single;

			// Root node
			// Insert root node text
			var root = new ListViewItem { Content = rootText, Focusable = false };
			listView1.Items.Add(root);

			int
				i = 0,
				howmany = node.Ports.Count + otherNode.Ports.Count;
			byte port = 255;

			IDpiDeviceInfoClass pdi;

			while (i < howmany)
			{
				port++;
				DpiPort dp, dpOther;
				node.Ports.TryGetValue(port, out dp);
				otherNode.Ports.TryGetValue(port, out dpOther);

				if (dp != null || dpOther != null)
				{
					// Ports not in selectablePorts are shown but disabled. The row equal to
					// defaultSelection starts out selected.
					bool enabled = selectablePorts.Contains(port);

					// Assemle text for node
					string s = port.ToString() + " ------";
					if (dp != null)
					{
						i++;
						if (dp.DefaultModule.Data_TryGetValue<IDpiDeviceInfoClass>(out pdi))
							s = string.Format("{0} {1}", port, pdi.FamilyText);
					}
					if (dpOther != null)
					{
						i++;
					}

					listView1.Items.Add(new ListViewItem {
							IsEnabled = enabled,
							Margin = new Thickness(FontSize * 1.5, 2, 2, 2),
							Content = s,
							Tag = port,
							Style = (Style)Resources["RadioListItemStyle"],
							IsSelected = (port == defaultSelection)
						}
					);
				}
			}
		}
	}
}
