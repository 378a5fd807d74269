/*
 * Label that shows a module's port number on its node and, by default, hides itself when that
 * module is the node's primary module. Setting CurrentModulePort stores the module, applies the
 * visibility rule and formats the text. Setting HideIfPrimary reapplies the same rule to the
 * stored module, so the two properties can be set in either order.
 */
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
using BRIROTO.GUI.MainPage.IMainPage;
using BRIROTO.GUI.Correlation.DsiScreens;

namespace BRIROTO.GUI.InfoControls.DsiInfoControls
{
	#region Port

	/// <summary>
	/// Port Label
	/// </summary>
	public partial class Port : Label, IModuleControl
	{
		private GUI.IBaseUserControl.ModulePort m_CurrentModulePort;
		private Module m_CurrentModule;
		/// <summary>
		/// Defaults to true, so a new label stays hidden for the primary module and while no module
		/// is set.
		/// </summary>
		private bool hideIfPrimary = true;

		public Port()
			: base()
		{
			InitializeComponent();
		}

		#region IModuleControl Members

		public GUI.IBaseUserControl.ModulePort CurrentModulePort
		{
			get { return m_CurrentModulePort; }
			set
			{
				m_CurrentModulePort = value;
				m_CurrentModule = value.Module as Module;

				if (HideIfPrimary)
				{
					if (m_CurrentModule != null)
					{
						// This is a reference comparison, so only the node's own primary module
						// object hides the label.
						if (m_CurrentModule.Node.PrimaryModule == m_CurrentModule)
						{
							Visible = false;
						}
						else
						{
							Visible = true;
						}
					}
					else
					{
						Visible = false;
					}
				}
				else
				{
					Visible = true;
				}

				if (m_CurrentModule != null)
				{
					// The node is cast to IDsiNode to ask which port this module sits on, and that
					// number fills the PortX resource format.
					Text = string.Format(Resources.PortX, (m_CurrentModule.Node as IDsiNode).GetPort(m_CurrentModule));
				}
				else
				{
					Text = string.Empty;
				}
			}
		}

		public bool HideIfPrimary
		{
			get { return hideIfPrimary; }
			set
			{
				hideIfPrimary = value;

				if (HideIfPrimary)
				{
					if (m_CurrentModule != null)
					{
						if (m_CurrentModule.Node.PrimaryModule == m_CurrentModule)
						{
							Visible = false;
						}
						else
						{
							Visible = true;
						}
					}
					else
					{
						Visible = false;
					}
				}
				else
				{
					Visible = true;
				}
			}
		}

		#endregion

	}

	#endregion Port
}
