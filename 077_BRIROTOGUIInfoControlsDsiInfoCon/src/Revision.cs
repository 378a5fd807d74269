/*
 * Label that shows the version from a module's ID as major.minor, optionally preceded by the
 * RevisionLabel resource text. Assigning CurrentModulePort stores the module and calls
 * RefreshText. ShowRevisionLabel only changes a field, so RefreshText must be called again after
 * changing it for the shown text to follow.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using BRIROTO.ActionButton;
using BRIROTO.BasicObjects;
using BRIROTO.Utilities;
using BRIROTO.StdDrive;
using BRIROTO.StdDrive.DSI;
using BRIROTO.StdDrive.User;
using BRIROTO.GUI.Utilities;
using BRIROTO.GUI.InfoControls.DsiInfoControls.Properties;
using BRIROTO.DataModel;
using Module = BRIROTO.DataModel.Module;
using System.Data.Objects.DataClasses;
using BRIROTO.GUI.Correlation.DsiScreens;
using ElnoVan;

namespace BRIROTO.GUI.InfoControls.DsiInfoControls
{
	#region Revision

	/// <summary>
	/// The source of the Revision data.
	/// </summary>
	public partial class Revision : Label, IModuleControl
	{
		private GUI.IBaseUserControl.ModulePort m_CurrentModulePort;
		private Module m_CurrentModule;
		private bool showRevisionLabel;

		public Revision()
			: base()
		{
			InitializeComponent();
		}

		#region Revision Property

		[Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public GUI.IBaseUserControl.ModulePort CurrentModulePort
		{
			get { return m_CurrentModulePort; }
			set
			{
				// A null port is ignored, which leaves the previous module and text in place.
				if (value.IsNull()) { return; }
				m_CurrentModulePort = value;
				m_CurrentModule = value.Module as Module;

				RefreshText();
			}
		}


		#endregion Revision Property

		#region ShowRevisionLabel
		public bool ShowRevisionLabel
		{
			get { return showRevisionLabel; }
			set { showRevisionLabel = value; }
		}
		#endregion

		/// <summary>
		/// Builds the same string that RefreshText writes but leaves the label untouched, and
		/// returns empty when no module is set.
		/// </summary>
		protected string GetRevisionText()
		{
			if (m_CurrentModule == null) { return string.Empty; }
			string result = string.Empty;
			if (ShowRevisionLabel)
			{
				result = Resources.RevisionLabel + " ";
			}
			result += m_CurrentModule.ModuleID.Version.Major.ToString();
			result += ".";
			result += m_CurrentModule.ModuleID.Version.Minor.ToString("000");
			return result;
		}

		public void RefreshText()
		{
			this.Text = "";
			if (m_CurrentModule == null)
			{
				this.Text = "";
				return;
			}

			if (ShowRevisionLabel)
			{
				this.Text = Resources.RevisionLabel + " ";
			}
			else
			{
				this.Text = "";
			}

			this.Text += m_CurrentModule.ModuleID.Version.Major.ToString();
			this.Text += ".";
			// Minor is zero-padded to three digits and Major is not, so version 2.5 gives "2.005"
			// and 10.123 gives "10.123".
			this.Text += m_CurrentModule.ModuleID.Version.Minor.ToString("000");
		}
	}

	#endregion Revision
}
