/*
 * Loads the controller firmware catalog into an XmlDataProvider for data binding. The constructor
 * reads CCWController.xml from the folder of the running assembly and exposes its Controller nodes
 * through an XPath query, so a missing or malformed file makes construction itself throw.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Windows.Data;
using System.Xml;

#pragma warning disable 1591

namespace SdCardUtility
{
	public class ControllerFWManager
	{
		#region Fields
		private XmlDataProvider _provider = new XmlDataProvider();
		#endregion

		#region Constructors
		public ControllerFWManager()
		{
			LoadSupportedCatalog();
		}
		#endregion

		#region Properties
		public XmlDataProvider ControllersProvider
		{
			get { return _provider; }
		}
		#endregion

		#region Methods
		// Load the Controller Firmware Catalog entries.
		private void LoadSupportedCatalog()
		{
			try
			{
				Assembly asm = Assembly.GetExecutingAssembly();
				string asmPath = Path.GetDirectoryName(asm.Location);
				string catalogPath = Path.Combine(asmPath, @"CCWController.xml");

				XmlDocument catalogXmlData = new XmlDocument();
				catalogXmlData.Load(catalogPath);
				_provider.Document = catalogXmlData;
				// The XPath picks every Controller element under each ControllerType, so the bound
				// list has one item per controller, with no grouping by type.
				_provider.XPath = "/Controllers/ControllerType/Controller";
				
			}
			catch (IOException)
			{
				// Rethrowing leaves the reporting to the caller; MainWindow.Initialize catches it
				// and shows the firmware-information error.
				throw;
			}
		}
		#endregion
	}
}
