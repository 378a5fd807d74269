/*
 * Code-behind for the recipe editor view, where the recipe grid's selection drives the ingredient
 * grid. When a different recipe is selected, the ingredient grid's current selection is saved into
 * the previous RecipeVM's SelectedIngredients, the grid is switched to the new recipe, and that
 * recipe's saved ingredients are selected again, so each recipe keeps its own ingredient
 * selection. Other handlers refresh RecipeVM command states and block editing of some cells in
 * String ingredients.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using JALROTIX.PVcPrjOrgPackage.Interfaces;
using JALROTIX.PVcRecipePackage.ViewModel;
using System.Security.Cryptography;
using System.Windows.Media.Animation;
using JALROTIX.ReportViewerControl.ViewModel;
using JALROTIX.ReportViewerControl;

namespace JALROTIX.PVcRecipePackage
{
    /// <summary>
    /// Interaction logic for RecipeUserControl.xaml
    /// </summary>
    public partial class RecipeUserControl : UserControl
    {
        public RecipeUserControl()
        {
            InitializeComponent();
        }

        public bool InitializeDataBinding()
        {
            return true;
        }

        /// <summary>
        /// Exceptions thrown while refreshing the delete command's status are swallowed.
        /// </summary>
        private void ingredientDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                RecipeVM rcp = ingredientDataGrid.DataContext as RecipeVM;
                if (rcp != null)
                {
                    rcp.DeleteIngredientCommand.UpdateCommandStatus();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Fires both when the menu opens and when it closes, and refreshes the Copy, Paste and
        /// Delete states each time.
        /// </summary>
        private void ContextMenu_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            RecipeVM rcp = ingredientDataGrid.DataContext as RecipeVM;
            if (rcp != null)
            {
                rcp.CopyCommand.UpdateCommandStatus();
                rcp.PasteCommand.UpdateCommandStatus();
                rcp.DeleteIngredientCommand.UpdateCommandStatus();
            }

        }

        private void ingredientDataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // DisplayIndex is the column's current position, so reordering columns changes which
            // cells are blocked for String ingredients.
            if (e.Column.DisplayIndex == 3 || e.Column.DisplayIndex == 4)
            {
                IngredientVM ingredient = e.Row.DataContext as IngredientVM;
                if (ingredient.DataType == IngredientDataType.String)
                {
                    e.Cancel = true;
                }
            }
        }

        private void recipeDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RecipeVM rvm = ingredientDataGrid.DataContext as RecipeVM;
            if (rvm != null)
            {
                // Cleared before copying so the saved list matches the grid exactly, without
                // entries from an earlier visit.
                rvm.SelectedIngredients.Clear();
                foreach(object item in ingredientDataGrid.SelectedItems)
                {
                    rvm.SelectedIngredients.Add(item as IngredientVM);
                }
            }
            // A null SelectedItem leaves the ingredient grid with no DataContext, and the
            // reselection step below is skipped.
            ingredientDataGrid.DataContext = recipeDataGrid.SelectedItem;
            if (ingredientDataGrid.DataContext != null)
            {
                RecipeVM recipeVM = ingredientDataGrid.DataContext as RecipeVM;
                if (recipeVM != null)
                {
                    foreach(IngredientVM ingredient in recipeVM.SelectedIngredients)
                    {
                        ingredientDataGrid.SelectedItems.Add(ingredient);
                    }
                }
            }
        }
    }
}
