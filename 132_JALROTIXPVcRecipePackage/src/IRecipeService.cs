using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using JALROTIX.PVcReportViewerLibrary;

namespace JALROTIX.PVcRecipePackage
{
    /// <summary>
    /// The recipe editor's service: open and close the editor, convert a pasted project's
    /// recipes, and the recipe report data.
    /// </summary>
    [Guid("8C2B7E14-3D5A-4F69-A1B0-2E7D9C4F6A38")]
    public interface IRecipeService
    {
        void OpenRecipeEditor();

        void CloseRecipeEditor();

        bool ConvertProject(object sender, List<string> messages);

        void GetRecipeReportData(out List<RecipeReportData> ingredients, out DataTable datasets, ref ReportSettings reportSettings);
    }

    /// <summary>
    /// Empty marker type used only as the service key for IRecipeService.
    /// </summary>
    [Guid("5E9A0C27-6B18-4D3F-8E41-7F2C1A9B0D56")]
    public interface SRecipeService
    {
    }
}
