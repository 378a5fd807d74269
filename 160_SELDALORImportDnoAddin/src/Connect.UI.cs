using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.CommandBars;

namespace SELDALOR.ImportDnoAddin
{
	public partial class Connect
	{
		/// <summary>
		/// Adds the add-in's "ConnectImportDno" command to the File menu, once: the host keeps a
		/// named command between sessions and routes it to QueryStatus and Exec by its full name.
		/// </summary>
		private void InitUI()
		{
			Commands2 commands = (Commands2)this.m_applicationObject.Commands;
			foreach (Command existing in commands)
			{
				if (existing.Name == this.m_addInInstance.ProgID + ".ConnectImportDno")
				{
					return;
				}
			}

			object[] contextGuids = new object[] { };
			Command command = commands.AddNamedCommand2(this.m_addInInstance, "ConnectImportDno", "Import DNO...",
				"Imports a drive file into the project", true, 59, ref contextGuids,
				(int)(vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled),
				(int)vsCommandStyle.vsCommandStylePictAndText, vsCommandControlType.vsCommandControlTypeButton);
			CommandBar fileMenu = ((CommandBars)this.m_applicationObject.CommandBars)["File"];
			command.AddControl(fileMenu, 1);
		}
	}
}
