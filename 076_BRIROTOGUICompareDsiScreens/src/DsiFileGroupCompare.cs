/*
 * Builds a screen of group comparison pages, one page for each visible file group, pairing the
 * source's and the target's groups by their position. One enumerator walks each module's visible
 * groups, and both advance together; a side that runs out yields null, so its later pages compare
 * against nothing. Each page is docked left and registers its print task, keyed by the page's
 * zero-based position.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BRIROTO.DataModel;
using BRIROTO.DataModel.AddIns;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.FileGroups;
using BRIROTO.StdDrive.DSI;
using ElnoVan;

namespace BRIROTO.GUI.Compare.DsiScreens
{
	public class DsiFileGroupCompare : UserControl
	{
		public DsiFileGroupCompare()
		{
			InitializeComponent();
			PrintTasks = new SortedList<ushort, PrintTask>();
		}

		public SortedList<ushort, PrintTask> PrintTasks { get; private set; }

		#region TryCreate
		public static bool TryCreate(BRIROTO.DataModel.Module source, BRIROTO.DataModel.Module target, out DsiFileGroupCompare groupCompare)
		{
			//
			// Try to create the page, if both modules are null return no page
			//
			if (source.IsNull() && target.IsNull())
			{
				// Unlike the device-info screen, failure here hands back null rather than an empty
				// control.
				groupCompare = null;
				return false;
			}

			groupCompare = new DsiFileGroupCompare();

			// With no target, every page is created in self mode.
			bool isSelf = target.IsNull();

			// A module without file groups keeps a blank enumerator, which ends at once with
			// Current null.
			IEnumerator sourceEnum = new BlankEnum();
			IEnumerator targetEnum = new BlankEnum();
			
			IDsiFileGroups fileGroups;
			if (source.IsNotNull() && source.Data_TryGetValue<IDsiFileGroups>(out fileGroups))
			{
				sourceEnum = new CustomGroupEnumerator(fileGroups);
			}
			if (target.IsNotNull() && target.Data_TryGetValue<IDsiFileGroups>(out fileGroups))
			{
				targetEnum = new CustomGroupEnumerator(fileGroups);
			}

			int i = 0;
			List<Control> pageControls = new List<Control>();

			while(true)
			{
				
				// Both enumerators advance on every pass, so the n-th visible group of each side
				// lands on the same page; for example, 3 source groups and 1 target group give 3
				// pages, with the target null on pages 2 and 3.
				bool sourceMoved = sourceEnum.MoveNext();
				bool targetMoved = targetEnum.MoveNext();
				if (sourceMoved == false && targetMoved == false)
					break;
				
				// i is the 1-based page number passed to the page, and its print task is stored at
				// key i-1.
				i++;
				IDsiGroup srcGrp = (IDsiGroup) sourceEnum.Current;
				IDsiGroup trgGrp = (IDsiGroup) targetEnum.Current;

				DsiGroup_SingleCompare groupPage = DsiGroup_SingleCompare.CreateGroupCompare(srcGrp, trgGrp, i, isSelf);
				groupCompare.PrintTasks.Add((ushort)(i-1), groupPage.PrintTask);
				groupPage.Dock = DockStyle.Left;
				pageControls.Add(groupPage);
			}

			// Controls are added in reverse because WinForms docks later-added controls first,
			// which puts the first group leftmost.
			for (int x = pageControls.Count - 1; x >= 0; x--)
			{
				groupCompare.Controls.Add(pageControls[x]);
			}

			if (groupCompare.Controls.Count == 0)
			{
				groupCompare = null;
				return false;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Walks file keys from 1 and, within each file, group keys from 1, both consecutively; a
		/// missing group key moves on to the next file, and a missing file key ends the walk. Only
		/// groups with the VisibleNonOp bit are yielded; for example, file 1 with groups 1 and 2
		/// and file 2 with group 1 yields 1/1, 1/2, 2/1.
		/// </summary>
		private class CustomGroupEnumerator : IEnumerator
		{
			private IDsiFileGroups m_group;
			private IDsiGroup m_ret;
			private int groupIndex = 0;
			private int fileIndex = 1;

			public CustomGroupEnumerator(IDsiFileGroups group)
			{
				m_group = group;
			}


			#region IEnumerator Members

			public object Current
			{
				get { return m_ret; }
			}

			public bool MoveNext()
			{
				IDsiFile file = null;
				IDsiGroup group = null;
				while (true)
				{
					// Once the file key is missing, fileIndex stays put, so later calls keep
					// returning false until Reset.
					if (m_group.Files.TryGetValue((ushort) fileIndex, out file) == false)
					{
						// no more groups
						m_ret = null;
						return false;
					}
					else
					{
						groupIndex++;
						if (file.Groups.TryGetValue((ushort)groupIndex, out group) == false)
						{
							// no more groups in this file;
							groupIndex = 0;
							fileIndex++;
						}
						else
						{
							if(group.Descriptor.HasBit(DpiFileGroupDescriptor.VisibleNonOp))
							{
								break;
							}
						}
					}
				}
				m_ret = group;
				return true;
			}

			public void Reset()
			{
				fileIndex = 1;
				groupIndex = 0;
				m_ret = null;
			}

			#endregion
		}

		private class BlankEnum : IEnumerator
		{
			#region IEnumerator Members

			public object Current
			{
				get { return null; }
			}

			public bool MoveNext()
			{
				return false;
			}

			public void Reset()
			{
				
			}

			#endregion
		}
		#endregion

		#region DesignerCode

		private IContainer components;

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
            this.SuspendLayout();
            // 
            // DsiFileGroupCompare
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Name = "DsiFileGroupCompare";
            this.Size = new System.Drawing.Size(476, 384);
            this.ResumeLayout(false);

		}

    }
}
