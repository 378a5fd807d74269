using System;
using System.IO;
using System.Windows.Controls;
using System.Globalization;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
	/// <summary>
	/// This is a WPF validation rule for the new project name when changing the controller. Checks
	/// run in order and the first failure is returned.
	/// </summary>
	public class ProjectNameValidators : ValidationRule
	{
		#region data members
		/// <summary>
		/// Character serial could not be included in project and variable names
		/// </summary>
		private readonly char[] SpecialChars = @"\/:*?""<>|".ToCharArray();
		private String projectName;
		#endregion
		/// <summary>
		/// API for Setting Project Name
		/// </summary>
		public String ProjectName
		{
			set
			{
				// The old project name is stored here so it can be compared against later.
				projectName = value;
			}

			get
			{
				return projectName;
			}
		}
		/// <summary>
		/// API for Project Name Validation
		/// </summary>
		/// <param name="value">Project Name</param>
		/// <param name="cultureInfo">CultrueInfo</param>
		/// <returns></returns>
		public override System.Windows.Controls.ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			// A value that isn't a string becomes null, and then Trim throws.
			var inputName = value as string;
			// Project name could not be empty
			if (string.IsNullOrEmpty(inputName.Trim()))
			{
				return new ValidationResult(false, PresentationAndUIRes.ControllerChangeProjectNameEmptyValidationError);
			}

			// The characters searched for are the ones Windows does not allow in file names.
			int isSpecialStr = inputName.IndexOfAny(SpecialChars);
			// Project name does not contains special chars
			if (isSpecialStr != -1)
			{
				return new System.Windows.Controls.ValidationResult(false, PresentationAndUIRes.ControllerChangeProjectNameSpecialCharactersValidationError);
			}

			// Project name should not be the same with the old project name
			if (ProjectName == inputName)
			{
				return new ValidationResult(false, PresentationAndUIRes.ControllerChangeSameProjectNameValidationError);
			}

			// Project existing check 
			ICCWBridgeManager ccwBridgeManagerServer = TorvaZa.ConnectedComponentsWorkbench.CCWSingletons.CCWSingleton.Instance.GetCCWBridgeManagerServer();
			var projectInfo = ccwBridgeManagerServer.GetValue(TorvaZa.ConnectedComponentsWorkbench.InfoModelBase.CCWBridgeManagerConstants.DefaultProjectLocation) as string;

			// The name is checked as a folder directly under the default project location.
			if (Directory.Exists(projectInfo + "\\" + inputName))
			{
				return new ValidationResult(false, PresentationAndUIRes.ControllerChangeProjectPresentValidationError);
			}

			return new System.Windows.Controls.ValidationResult(true, null);
		}

	}
}
