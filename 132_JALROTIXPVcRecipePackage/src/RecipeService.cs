/*
 * Exposes the recipe editor to other packages: it shows or hides the package's RecipeToolWindow,
 * splits a one-recipe project into one recipe per dataset, and turns the editor's ingredients and
 * in-use datasets into report tables. Each method finds the tool window through
 * m_Package.FindToolWindow with instance 0, so every call works on the same window.
 * OpenRecipeEditor and GetRecipeReportData create the window if it is missing, while
 * CloseRecipeEditor only hides one that already exists. Report data is read from the hosted
 * WinForms RecipeControl, so the tables stay empty when no such control has been created.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio;
using System.Windows.Forms;
using System.Diagnostics;
using JALROTIX.PVcRecipePackage.ViewModel;
using JALROTIX.PVcRecipePackage.VM;
using JALROTIX.PVcPrjOrgPackage.Interfaces;
using JALROTIX.PVcReportViewerLibrary;
using JALROTIX.PVcCommonLibrary;
using System.Linq;

namespace JALROTIX.PVcRecipePackage
{
    public class RecipeService : IRecipeService, SRecipeService
    {
        /// <summary>
        /// Package that owns the recipe tool window; every FindToolWindow lookup here goes through
        /// it.
        /// </summary>
        PVcRecipePackagePackage m_Package;

        public RecipeService(PVcRecipePackagePackage package)
        {
            m_Package = package;
        }

        #region IRecipeService Members

        void IRecipeService.OpenRecipeEditor()
        {
            // Passing true creates the window on first use; a null window or a missing frame
            // raises NotSupportedException instead of showing nothing.
            RecipeToolWindow recipeEditor = m_Package.FindToolWindow(typeof(RecipeToolWindow), 0, true) as RecipeToolWindow;
            if ((null == recipeEditor) || (null == recipeEditor.Frame))
            {
                throw new NotSupportedException(Resources.CanNotCreateWindow);
            }
            IVsWindowFrame windowFrame = (IVsWindowFrame)recipeEditor.Frame;
            // ThrowOnFailure turns a failing HRESULT from Show into an exception, so selection
            // tracking below runs only once the frame is visible.
            ErrorHandler.ThrowOnFailure(windowFrame.Show());

            // Track selected PVC item.
            IPVcPrjOrgService service = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (service != null)
            {
                IVsHierarchy selHierarchy = null;
                uint selItemId = VSConstants.VSITEMID_ROOT;
                // Asks the project organizer for the Template node and points the editor at it; if
                // the organizer service is not registered, this tracking is skipped.
                service.GetNodeHierarchy(PVcNodeHierarchy.Template, out selHierarchy, out selItemId);
                recipeEditor.TrackNodeSelection(selHierarchy, selItemId);
            }
        }

        void IRecipeService.CloseRecipeEditor()
        {
            // Passing false does not create the window, so closing an editor that was never opened
            // does nothing.
            ToolWindowPane recipeEditor = m_Package.FindToolWindow(typeof(RecipeToolWindow), 0, false);
            if (null != recipeEditor)
            {
                IVsWindowFrame windowFrame = (IVsWindowFrame)recipeEditor.Frame;
                ErrorHandler.ThrowOnFailure(windowFrame.Hide());
            }
        }

        bool IRecipeService.ConvertProject(object sender, List<string> messages)
        {
            // Captured before the try block so the finally block can put it back.
            Cursor currentCursor = Cursor.Current;
            bool showWaitCursor = false;
            try
            {
                // Set and save current cursor.
                if (Cursor.Current != Cursors.WaitCursor)
                {
                    // Marks that this call changed the cursor, so only this call restores it and a
                    // caller that already showed the wait cursor keeps it.
                    showWaitCursor = true;
                    Cursor.Current = Cursors.WaitCursor;
                }


                // Load runtime data to our local managers.
                RecipeViewModel viewModel = new RecipeViewModel();

                // Conversion runs only when exactly one recipe exists; zero or several recipes are
                // left untouched. Example: one recipe with 3 datasets yields clones for datasets 1
                // and 2, each named after its dataset and holding that dataset's ingredient
                // values, while dataset 0 stays with the original; then the extra datasets are
                // deleted.
                if (viewModel.Recipes.Count == 1)
                {
                    RecipeVM recipe = viewModel.Recipes[0];
                    if (recipe.DatasetCount > 1)
                    {
                        for (int i = 1; i < recipe.DatasetCount; i++)
                        {
                            // clone recipe
                            RecipeVM recipeVM = recipe.Clone();
                            recipeVM.Name = recipe.DatasetList[i].Name;
                            // Writes the clone's ingredients by the same index as the original's,
                            // which relies on Clone keeping the ingredient order and count.
                            for (int index = 0; index < recipe.Ingredients.Count; index++)
                            {
                                string val = recipe.Ingredients[index].GetDatasetValue(recipe.DatasetList[i]);
                                recipeVM.Ingredients[index].Value = val;
                            }
                        }

                        // Delete extra pre-created datasets!
                        recipe.DeleteExtraDatasets();
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are only traced, not rethrown; the method still returns true, and the
                // messages list is never written.
                Trace.WriteLine("IRecipeService.ConvertProject: " + e.Message);
                Trace.WriteLine(e.StackTrace);
            }
            finally
            {
                // Set back to original cursor.
                if (showWaitCursor)
                    Cursor.Current = currentCursor;
            }

            return true;
        }

        void IRecipeService.GetRecipeReportData(out List<RecipeReportData> ingredients, out DataTable datasets, ref ReportSettings reportSettings)
        {
            // The outputs are assigned first, so callers get empty tables when no WinForms recipe
            // control exists.
            ingredients = new List<RecipeReportData>();
            datasets = new DataTable();

            ToolWindowPane recipeEditor = m_Package.FindToolWindow(typeof(RecipeToolWindow), 0, true);
            if ((null == recipeEditor) || (null == recipeEditor.Frame))
                throw new NotSupportedException(Resources.CanNotCreateWindow);

            UserControlWPFContainer control = recipeEditor.Window as UserControlWPFContainer;
            // current tab is opened in Recipe Editor
            RecipeControl recipeControl = control.RecipeControlWinform;
            if (recipeControl != null)
            {
                RecipeReportData ingredient;
                // Collect data for ingredient table
                foreach (VMIngredient item in recipeControl._viewModel.IngredientList)
                {
                    ingredient = new RecipeReportData();
                    ingredient.DataType = item.DataType;
                    ingredient.MaxValue = item.MaxValue;
                    ingredient.MinValue = item.MinValue;
                    ingredient.Name = item.Name;
                    ingredient.TagName = item.TagName;

                    ingredients.Add(ingredient);
                }
                // Only datasets marked InUse are reported, ordered by DispOrder; the same sorted
                // list drives both the columns and each row's cells, which keeps them aligned.
                var inUseDatasets = recipeControl._viewModel.DatasetList.Where(x => x.InUse);
                var sortedDatasets = inUseDatasets.ToList().OrderBy(x => x.DispOrder).ToList();
                
                // Collect data for datasets table.
                datasets.Columns.Add("Ingredient", typeof(string));
                // HeaderText, TextAlign and ColumnWidths get one entry per table column, in column
                // order. Example: two in-use datasets give three columns, headers Ingredient plus
                // both display names, and widths 1.25in, 1.125in, 1.125in.
                reportSettings.HeaderText.Add(PVcRecipePkgStrRes.Ingredient);
                reportSettings.TextAlign.Add("Left");
                reportSettings.ColumnWidths.Add("1.25in");
                foreach (DataSetDispInfo info in sortedDatasets)
                {
                    reportSettings.TextAlign.Add("Center");
                    reportSettings.ColumnWidths.Add("1.125in");
                    reportSettings.HeaderText.Add(info.DisplayName);
                    // Columns are keyed by the dataset's Name, while the report header shows its
                    // DisplayName.
                    datasets.Columns.Add(info.Name, typeof(string));
                }
                DataRow datarow;
                foreach (VMIngredient item in recipeControl._viewModel.IngredientList)
                {
                    datarow = datasets.NewRow();
                    datarow["Ingredient"] = item.Name;
                    
                    foreach (DataSetDispInfo dataset in sortedDatasets)
                    {
                        // Each cell is looked up by dataset Name and stored as text, matching the
                        // string column type.
                        datarow[dataset.Name] = item.getDataSetValue(dataset.Name).ToString();
                    }
                    datasets.Rows.Add(datarow);
                }

            }
            
            
        }

        #endregion
    }
}
