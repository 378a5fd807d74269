/*
 * Label that shows a module's series as a letter after the Series resource text. Assigning a
 * non-null CurrentModulePort stores the module and calls RefreshText, which reads the module's
 * device info.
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
using BRIROTO.GUI.MainPage.IMainPage;
using BRIROTO.GUI.Correlation.DsiScreens;
using ElnoVan;

namespace BRIROTO.GUI.InfoControls.DsiInfoControls
{
	#region SeriesText

	public partial class SeriesText : Label, IModuleControl
	{
		private GUI.IBaseUserControl.ModulePort m_CurrentModulePort;
		private Module m_CurrentModule;

		public SeriesText()
			: base()
		{
			InitializeComponent();
		}

		#region SeriesData Property

		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public GUI.IBaseUserControl.ModulePort CurrentModulePort
		{
			get { return m_CurrentModulePort; }
			set
			{
				if (value.IsNull()) { return; }
				m_CurrentModulePort = value;
				m_CurrentModule = value.Module as Module;

				RefreshText();
			}
		}

		public void RefreshText()
		{
			if (m_CurrentModule == null)
			{
				this.Text = "";
				return;
			}
			// Only nodes whose primary module has an ID of exactly type DsiId get a series;
			// otherwise the text is left as it was.
			if (m_CurrentModule.Node.PrimaryModule.ModuleID.GetType() == typeof(DsiId))
			{
				IDsiDeviceInfo info = m_CurrentModule.Data_GetValue<IDsiDeviceInfo>();
				// SeriesNumber counts from 1 and 65 is the character code of 'A', so series 1
				// gives 'A' and series 3 gives 'C'.
				this.Text = Resources.Series + Convert.ToChar(info.SeriesNumber + 65 - 1);
			}
		}


		#endregion SeriesData Property

	}

	#endregion SeriesText
}
