/*
 * Implements the locale, recipe and screen calls of the bridge service by building query paths
 * under /Applications/{m_AppId} and sending them through the local service or the shared property
 * helpers. A recipe is a node under RecipeManager/Products. Its ingredients sit under Ingredients
 * and its datasets under Recipes, and each per-ingredient dataset value lives at
 * Ingredients/{id}/RecipeValueproxy/{position}. Enumerations send CMD_ENUM and read the count from
 * "endIndex" and the ids from "devices[i].devId". Adds send CMD_ADD and read the new id from
 * devices[0]. Deletes send CMD_REMOVE, and successful adds and deletes call SetApplicationInvalid.
 * Every recipe method catches exceptions and reports them as false, with its out values left at
 * their starting defaults.
 */
namespace JALROTIX.PVcBridgePackage.Services
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using System.Timers;
    using JALROTIX.PVcBridgePackage.Interfaces;
    using Microsoft.VisualStudio.Shell.Interop;
    using JALROTIX.CommonLibrary.Runtime;
    using JALROTIX.CommonLibrary.Runtime.RecipeManager;
    using JALROTIX.PVcBridgePackage.Interfaces.PVcApplicationManager;
    using JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher;
    using JALROTIX.PVcBridgePackage.Interfaces.PVcLocalServices;
    using JALROTIX.PVcBridgePackage.Interfaces.PanelDevices;
    using JALROTIX.PanelDeviceLibrary.MetaObjects;
    using JALROTIX.PVcBridgePackage.Interfaces.PVcRecipeManager;
    using JALROTIX.PVcBridgePackage.Interfaces.PVcSecurityManager;
    using JALROTIX.PVcBridgePackage.Interfaces.PVcSystemInfo;
    using JALROTIX.PVcBridgePackage.Interfaces.PVcScreenManager;
    using JALROTIX.PVcBridgePackage.Interfaces.PVcTagManager;
    using Newtonsoft.Json.Linq;
    using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
    using JALROTIX.CommonLibrary.Designtime.Events;
    using JALROTIX.CommonLibrary.Runtime.TagManager;

    /// <summary>Implements various Panel Views CE services.</summary>
    ///
    /// <remarks>This implementation is local. All communications with Designer are local.</remarks>
    public partial class PVcBridgeServices : IPVcAlarmManager, IPVcCommunicationManager, IPVcLocaleManager, IPVcRecipeManager, IPVcScreenManager, IPVcPanelDevices, IPVcApplicationManager, IPVcEventPublisher, SPVcBridgeServices, IPVcSecurityManager, IPVcSettingsManager, IPVcSystemInfo, IPVcTagManager
    {

        #region PVcLocaleManager functions

        /// <summary>Returns language for current application.</summary>
        ///
        /// <param name="language">Current applicaton language.</param>
        /// <returns>True if succssful and false otherwise.</returns>
        public bool GetApplicationLanguage(out EnumLanguage language)
        {
            // Reads the "Locale" property of the application node through GetProperty and turns it
            // into an EnumLanguage. language is given English_US first so the out value is defined
            // even when the read fails, returns null or throws. Only a successful, non-null read
            // updates the m_AppLanguage cache.
            bool ok = false;
            language = EnumLanguage.English_US;
            try
            {
                // Set query path and prop names.
                string query = @"/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture);
                string propName = @"Locale";

                object propVal;
                // ok is GetProperty's own result, but the null check below is still needed. A
                // successful read with a null value returns true with the default language and
                // leaves m_AppLanguage unchanged.
                ok = GetProperty(query, propName, out propVal);
                {
                    if (ok && (propVal != null))
                    {
                        // Convert.ToInt32 accepts any boxed numeric or numeric string, so a value
                        // of 2 becomes (EnumLanguage)2. A value it cannot convert throws into the
                        // catch, which returns false with language still at the default.
                        language = (EnumLanguage)Convert.ToInt32(propVal);
                        m_AppLanguage = language;
                    }
                }
            }
            catch (Exception)
            {
                ok = false;
            }

            return ok;
        }

        /// <summary>Sets language for current application.</summary>
        ///
        /// <param name="language">Desired applicaton language.</param>
        /// <returns>True if succssful and false otherwise.</returns>
        public bool SetApplicationLanguage(EnumLanguage language)
        {
            // Writes the same "Locale" property that GetApplicationLanguage reads. The cache
            // update and the change event happen only when SetProperty reports success, so a
            // failed write neither alters m_AppLanguage nor notifies anyone.
            bool ok = false;

            // Set query path and prop name.
            string query = @"/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string propName = @"Locale";

            ok = SetProperty(query, propName, language);
            if (ok)
            {
                // The cache is updated before the event fires, so a handler that reads the current
                // language already sees the new value.
                m_AppLanguage = language;
                m_PVcLocaleManagerEventPublisher.FireAppLanguageChangedEvent();
            }

            return ok;
        }

        #endregion PVcLocaleManager functions

        #region IPVcRecipeManager Members

        #region Methods

        /// <summary>
        /// Adds a new product node under RecipeManager/Products and returns the id the bridge
        /// assigned to it. The id is taken from the first entry of the response's "devices" array,
        /// not computed locally. A successful add marks the application invalid.
        /// </summary>
        bool IPVcRecipeManager.CreateRecipe(out int recipeId)
        {
            bool ok = false;
            recipeId = 0; //the IDs start at 1; so 0 is invalid

            try
            {
                // Set query path and params.
                string query = @"/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/RecipeManager/Products";
                // The same two-null parameter array is sent for every add and enumerate command in
                // this file.
                string queryParams = @"[null, null]";

                string rspStr = string.Empty;
                rspStr = m_LocalSvc.SendBridgeCommand(query, CMD_ADD, queryParams, REQ_POST);
                // The response is parsed as JSON only after IsResponseError clears it, so an error
                // reply leaves recipeId at 0 and returns false without touching the parser.
                if (!IsResponseError(rspStr))
                {
                    JObject rspObj = JObject.Parse(rspStr);
                    // If devices[0].devId is missing, SelectToken yields null and the explicit int
                    // conversion throws. The catch then returns false with recipeId still 0.
                    recipeId = (int)rspObj.SelectToken("devices[0].devId");
                    ok = true;

                    // The application is now invalid and needs to be marked as invalid
                    SetApplicationInvalid();
                }
            }
            catch (Exception)
            {
            }

            return ok;
        }

        /// <summary>
        /// The count is the "endIndex" of a Products enumeration. For example, a reply with
        /// endIndex 3 yields recipeCount 3. The per-entry ids in the same reply are ignored here.
        /// </summary>
        bool IPVcRecipeManager.GetRecipeCount(out int recipeCount)
        {
            bool ok = false;
            recipeCount = 0;

            try
            {
                // Set query path and params.
                string query = @"/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/RecipeManager/Products";
                string queryParams = @"[null, null]";

                string rspStr = string.Empty;
                rspStr = m_LocalSvc.SendBridgeCommand(query, CMD_ENUM, queryParams, REQ_POST);
                if (!IsResponseError(rspStr))
                {
                    JObject rspObj = JObject.Parse(rspStr);
                    recipeCount = (int)rspObj.SelectToken("endIndex");
                    ok = true;
                }
            }
            catch (Exception)
            {
            }

            return ok;
        }

        /// <summary>
        /// Enumerates Products once, then fetches each entry's properties with GetProperties at
        /// that entry's own path. The result is all-or-nothing: the first failed fetch clears the
        /// list and returns false, so callers never get a partial list from a failed fetch.
        /// </summary>
        bool IPVcRecipeManager.GetRecipes(out List<Recipe> recipes)
        {
            bool ok = false;
            recipes = new List<Recipe>();

            try
            {
                int recipeCount = 0;

                // Set query path and params.
                string query = @"/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/RecipeManager/Products";
                string queryParams = @"[null, null]";

                string rspStr = string.Empty;
                int index = 0;
                rspStr = m_LocalSvc.SendBridgeCommand(query, CMD_ENUM, queryParams, REQ_POST);
                if (!IsResponseError(rspStr))
                {
                    JObject rspObj = JObject.Parse(rspStr);
                    recipeCount = (int)rspObj.SelectToken("endIndex");
                    // The loop bound comes from "endIndex", while each id comes from
                    // devices[i].devId. The path therefore uses the bridge's id, not the loop
                    // position i.
                    for (int i = 0; i < recipeCount; i++)
                    {
                        index = (int)rspObj.SelectToken("devices[" + i.ToString(System.Globalization.CultureInfo.InvariantCulture) + "].devId");
                        query = @"/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/RecipeManager/Products/" + index.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        Recipe recipe;
                        // ok is overwritten on every pass. A failure exits immediately, so
                        // reaching the assignment after the loop means every fetch succeeded.
                        ok = GetProperties<Recipe>(query, out recipe);
                        if (ok)
                        {
                            // GetProperties fills only the properties. Id is stamped from the
                            // enumerated devId so callers can pass it back to the single-recipe
                            // methods.
                            recipe.Id = index; //also set the ID
                            recipes.Add(recipe);
                        }
                        else
                        {
                            recipes.Clear();
                            return false;
                        }
                    }
                    ok = true;
                }
            }
            catch (Exception)
            {
            }

            // With zero recipes ok is true once the enumeration succeeds, so an empty list is
            // not reported as a failure.
            return ok;
        }

        /// <summary>
        /// Fetches one product's properties directly at Products/{recipeId} without enumerating. On
        /// success, Id is copied from the argument. On failure, recipe stays null.
        /// </summary>
        bool IPVcRecipeManager.GetRecipe(int recipeId, out Recipe recipe)
        {
            bool ok = false;
            recipe = null;

            try
            {
                // Set query path and params.
                string query = @"/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/RecipeManager/Products/" + recipeId.ToString(System.Globalization.CultureInfo.InvariantCulture);
                ok = GetProperties<Recipe>(query, out recipe);
                if (ok)
                {
                    recipe.Id = recipeId; //also set the ID
                }
            }
            catch (Exception)
            {
            }

            return ok;
        }

        /// <summary>
        /// Writes one property of a product. The caller's propName is first mapped through
        /// GetRuntimePropName for the Recipe type, and the mapped name is what SetProperty sends.
        /// Unlike add and delete, this method does not call SetApplicationInvalid.
        /// </summary>
        bool IPVcRecipeManager.SetRecipeProperty(int recipeId, string propName, object propValue)
        {
            bool ok = false;

            try
            {
                // Set query path and params.
                string query = string.Empty;
                query = @"/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/RecipeManager/Products/" + recipeId.ToString(System.Globalization.CultureInfo.InvariantCulture);

                // Get the name of the property at runtime
                Type type = typeof(Recipe);
                string runtimePropName = string.Empty;
                GetRuntimePropName(type, propName, out runtimePropName);

                ok = SetProperty(query, runtimePropName, propValue);
            }
            catch (Exception)
            {
            }

            return ok;
        }

        /// <summary>
        /// Removes Products/{recipeId} with CMD_REMOVE. Only the error check is applied to the
        /// reply, which is not parsed. On success the application is marked invalid.
        /// </summary>
        bool IPVcRecipeManager.DeleteRecipe(int recipeId)
        {
            bool ok = false;

            try
            {
                // Set query path and params.
                string query = @"/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/RecipeManager/Products/" + recipeId.ToString(System.Globalization.CultureInfo.InvariantCulture);
                // The same single-element parameter array is used by every remove command in this
                // file.
                string queryParams = @"[false]";

                string rspStr = string.Empty;
                rspStr = m_LocalSvc.SendBridgeCommand(query, CMD_REMOVE, queryParams, REQ_POST);
                if (!IsResponseError(rspStr))
                {
                    ok = true;

                    // The application is now invalid and needs to be marked as invalid
                    SetApplicationInvalid();
                }
            }
            catch (Exception)
            {
            }

            return ok;
        }

        #endregion Methods

        #region Methods that call Ingredient functions

        /// <summary>
        /// Adds an ingredient node under Products/{recipeId}/Ingredients and returns the
        /// bridge-assigned id from devices[0].devId. Here SetApplicationInvalid runs before ok is
        /// set, the reverse of the order in CreateRecipe.
        /// </summary>
        bool IPVcRecipeManager.AddIngredient(int recipeId, out int ingredientId)
        {
            bool ok = false;
            ingredientId = 0;

            try
            {
                // Set query path and params.
                string query = @"/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/RecipeManager/Products/" + recipeId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/Ingredients";
                string queryParams = @"[null, null]";

                string rspStr = string.Empty;
                rspStr = m_LocalSvc.SendBridgeCommand(query, CMD_ADD, queryParams, REQ_POST);
                if (!IsResponseError(rspStr))
                {
                    JObject rspObj = JObject.Parse(rspStr);
                    ingredientId = (int)rspObj.SelectToken("devices[0].devId");

                    SetApplicationInvalid();
                    ok = true;
                }
            }
            catch (Exception)
            {
            }

            return ok;
        }

        /// <summary>
        /// Despite the out parameter's name, the value returned is the "endIndex" of the
        /// Ingredients enumeration for the given product.
        /// </summary>
        bool IPVcRecipeManager.GetIngredientCount(int recipeId, out int recipeCount)
        {
            bool ok = false;
            recipeCount = 0;

            try
            {
                // Set query path and params.
                string query = @"/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/RecipeManager/Products/" + recipeId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/Ingredients";
                string queryParams = @"[null, null]";

                string rspStr = string.Empty;
                rspStr = m_LocalSvc.SendBridgeCommand(query, CMD_ENUM, queryParams, REQ_POST);
                if (!IsResponseError(rspStr))
                {
                    JObject rspObj = JObject.Parse(rspStr);
                    recipeCount = (int)rspObj.SelectToken("endIndex");
                    ok = true;
                }
            }
            catch (Exception)
            {
            }

            return ok;
        }

        /// <summary>
        /// Works like GetRecipes, with the same all-or-nothing rule, but also loads every dataset
        /// value of each ingredient. For 4 ingredients and 3 datasets, this costs 1 enumeration, 4
        /// property reads, 4 GetDatasetCount calls and 12 GetDatasetValue calls.
        /// </summary>
        bool IPVcRecipeManager.GetIngredients(int recipeId, out List<Ingredient> ingredients)
        {
            bool ok = false;
            ingredients = new List<Ingredient>();

            try
            {
                int ingredientCount = 0;

                // Set query path and params.
                string query = @"/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/RecipeManager/Products/" + recipeId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/Ingredients";
                string queryParams = @"[null, null]";

                string rspStr = string.Empty;
                int index = 0;
                rspStr = m_LocalSvc.SendBridgeCommand(query, CMD_ENUM, queryParams, REQ_POST);
                if (!IsResponseError(rspStr))
                {
                    JObject rspObj = JObject.Parse(rspStr);
                    ingredientCount = (int)rspObj.SelectToken("endIndex");
                    for (int i = 0; i < ingredientCount; i++)
                    {
                        index = (int)rspObj.SelectToken("devices[" + i.ToString(System.Globalization.CultureInfo.InvariantCulture) + "].devId");
                        query = @"/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/RecipeManager/Products/" + recipeId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/Ingredients/" + index.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        Ingredient ingredient;
                        ok = GetProperties<Ingredient>(query, out ingredient);
                        if (ok)
                        {
                            ingredient.Id = index; //also set the ID

                            // Also read the dataset values
                            IPVcRecipeManager iPVcRecipeManager = this;
                            List<object> datasetValues = new List<object>();
                            int datasetCount = 0;
                            // The result of GetDatasetCount is not checked. A failed count leaves
                            // datasetCount at 0, so the ingredient is still added, with an empty
                            // DatasetValues list.
                            iPVcRecipeManager.GetDatasetCount(recipeId, out datasetCount);
                            for (int j = 0; j < datasetCount; j++)
                            {
                                object datasetValue;
                                // Dataset values are addressed by position, not by dataset id.
                                // With 3 datasets, j = 0, 1, 2 requests positions 1, 2, 3, and
                                // list entry j holds position j+1. A failed read adds null in that
                                // slot, keeping the list aligned with the positions.
                                iPVcRecipeManager.GetDatasetValue(recipeId, index, j + 1, out datasetValue);
                                datasetValues.Add(datasetValue);
                            }
                            ingredient.DatasetValues = datasetValues;
                            ingredients.Add(ingredient);
                        }
                        else
                        {
                            ingredients.Clear();
                            return false;
                        }
                    }
                    ok = true;
                }
            }
            catch (Exception)
            {
            }

            // With zero ingredients ok is true once the enumeration succeeds, just as
            // in GetRecipes.
            return ok;
        }

        /// <summary>
        /// Runs the same steps as one pass of the GetIngredients loop for a single known id. It
        /// reads the properties, stamps Id from the argument, and then loads values for positions 1
        /// to the dataset count. A failed property read returns false with ingredient null.
        /// </summary>
        bool IPVcRecipeManager.GetIngredient(int recipeId, int ingredientId, out Ingredient ingredient)
        {
            bool ok = false;
            ingredient = null;

            try
            {
                // Set query path and params.
                string query = @"/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/RecipeManager/Products/" + recipeId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/Ingredients/" + ingredientId.ToString(System.Globalization.CultureInfo.InvariantCulture);
                ok = GetProperties<Ingredient>(query, out ingredient);
                if (ok)
                {
                    ingredient.Id = ingredientId; //also set the ID

                    // Also read the dataset values
                    IPVcRecipeManager iPVcRecipeManager = this;
                    List<object> datasetValues = new List<object>();
                    int datasetCount = 0;
                    iPVcRecipeManager.GetDatasetCount(recipeId, out datasetCount);
                    for (int i = 0; i < datasetCount; i++)
                    {
                        object datasetValue;
                        // As in GetIngredients, the value for position i+1 lands at list index i,
                        // and a failed read contributes null.
                        iPVcRecipeManager.GetDatasetValue(recipeId, ingredientId, i + 1, out datasetValue);
                        datasetValues.Add(datasetValue);
                    }
                    ingredient.DatasetValues = datasetValues;
                }
            }
            catch (Exception)
            {
            }

            return ok;
        }

        /// <summary>
        /// Mirrors SetRecipeProperty at the ingredient's path. The name mapping uses the Ingredient
        /// type, so the same caller-side name can map to a different runtime name than it would for
        /// a recipe.
        /// </summary>
        bool IPVcRecipeManager.SetIngredientProperty(int recipeId, int ingredientId, string propName, object propValue)
        {
            bool ok = false;

            try
            {
                // Set query path and params.
                string query = string.Empty;
                query = @"/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/RecipeManager/Products/" + recipeId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/Ingredients/" + ingredientId.ToString(System.Globalization.CultureInfo.InvariantCulture);

                // Get the name of the property at runtime
                Type type = typeof(Ingredient);
                string runtimePropName = string.Empty;
                GetRuntimePropName(type, propName, out runtimePropName);

                ok = SetProperty(query, runtimePropName, propValue);
            }
            catch (Exception)
            {
            }

            return ok;
        }

        /// <summary>
        /// Removes one ingredient with the same remove command and parameters as DeleteRecipe. Only
        /// the error check is applied, and on success the application is marked invalid.
        /// </summary>
        bool IPVcRecipeManager.DeleteIngredient(int recipeId, int ingredientId)
        {
            bool ok = false;

            try
            {
                // Set query path and params.
                string query = @"/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/RecipeManager/Products/" + recipeId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/Ingredients/" + ingredientId.ToString(System.Globalization.CultureInfo.InvariantCulture);
                string queryParams = @"[false]";

                string rspStr = string.Empty;
                rspStr = m_LocalSvc.SendBridgeCommand(query, CMD_REMOVE, queryParams, REQ_POST);
                if (!IsResponseError(rspStr))
                {
                    ok = true;

                    // The application is now invalid and needs to be marked as invalid
                    SetApplicationInvalid();
                }
            }
            catch (Exception)
            {
            }

            return ok;
        }

        #endregion Methods that call Ingredient functions

        #region Methods that call Dataset functions

        /// <summary>
        /// Datasets live under the product's "Recipes" child, not under "Datasets". The new
        /// dataset's id is read from devices[0].devId, as in the other add methods, and success
        /// marks the application invalid.
        /// </summary>
        bool IPVcRecipeManager.AddDataset(int recipeId, out int datasetId)
        {
            bool ok = false;
            datasetId = 0;

            try
            {
                // Set query path and params.
                string query = @"/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/RecipeManager/Products/" + recipeId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/Recipes";
                string queryParams = @"[null, null]";

                string rspStr = string.Empty;
                rspStr = m_LocalSvc.SendBridgeCommand(query, CMD_ADD, queryParams, REQ_POST);
                if (!IsResponseError(rspStr))
                {
                    JObject rspObj = JObject.Parse(rspStr);
                    datasetId = (int)rspObj.SelectToken("devices[0].devId");

                    SetApplicationInvalid();
                    ok = true;
                }
            }
            catch (Exception)
            {
            }

            return ok;
        }

        /// <summary>
        /// Returns the "endIndex" of the product's Recipes enumeration. The ingredient readers use
        /// this number to decide how many value positions to request.
        /// </summary>
        bool IPVcRecipeManager.GetDatasetCount(int recipeId, out int datasetCount)
        {
            bool ok = false;
            datasetCount = 0;

            try
            {
                // Set query path and params.
                string query = @"/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/RecipeManager/Products/" + recipeId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/Recipes";
                string queryParams = @"[null, null]";

                string rspStr = string.Empty;
                rspStr = m_LocalSvc.SendBridgeCommand(query, CMD_ENUM, queryParams, REQ_POST);
                if (!IsResponseError(rspStr))
                {
                    JObject rspObj = JObject.Parse(rspStr);
                    datasetCount = (int)rspObj.SelectToken("endIndex");
                    ok = true;
                }
            }
            catch (Exception)
            {
            }

            return ok;
        }

        /// <summary>
        /// Removes Products/{recipeId}/Recipes/{datasetId}. The id here is the bridge id from
        /// AddDataset or GetDatasets, not the 1-based value position used by the dataset value
        /// methods.
        /// </summary>
        bool IPVcRecipeManager.DeleteDataset(int recipeId, int datasetId)
        {
            bool ok = false;

            try
            {
                // Set query path and params.
                string query = @"/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/RecipeManager/Products/" + recipeId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/Recipes/" + datasetId.ToString(System.Globalization.CultureInfo.InvariantCulture);
                string queryParams = @"[false]";

                string rspStr = string.Empty;
                rspStr = m_LocalSvc.SendBridgeCommand(query, CMD_REMOVE, queryParams, REQ_POST);
                if (!IsResponseError(rspStr))
                {
                    ok = true;

                    // The application is now invalid and needs to be marked as invalid
                    SetApplicationInvalid();
                }
            }
            catch (Exception)
            {
            }

            return ok;
        }

        /// <summary>
        /// Enumerates the product's Recipes child and fetches each dataset's properties at its own
        /// devId. Like the other list readers, it clears the list and returns false on the first
        /// failed fetch.
        /// </summary>
        bool IPVcRecipeManager.GetDatasets(int recipeId, out List<Dataset> datasets)
        {
            bool ok = false;
            datasets = new List<Dataset>();

            try
            {
                int datasetCount = 0;

                // Set query path and params.
                string query = @"/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/RecipeManager/Products/" + recipeId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/Recipes";
                string queryParams = @"[null, null]";

                string rspStr = string.Empty;
                int index = 0;
                rspStr = m_LocalSvc.SendBridgeCommand(query, CMD_ENUM, queryParams, REQ_POST);
                if (!IsResponseError(rspStr))
                {
                    JObject rspObj = JObject.Parse(rspStr);
                    datasetCount = (int)rspObj.SelectToken("endIndex");
                    for (int i = 0; i < datasetCount; i++)
                    {
                        index = (int)rspObj.SelectToken("devices[" + i.ToString(System.Globalization.CultureInfo.InvariantCulture) + "].devId");
                        query = @"/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/RecipeManager/Products/" + recipeId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/Recipes/" + index.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        Dataset dataset;
                        ok = GetProperties<Dataset>(query, out dataset);
                        if (ok)
                        {
                            dataset.Id = index; //also set the ID
                            datasets.Add(dataset);
                        }
                        else
                        {
                            datasets.Clear();
                            return false;
                        }
                    }
                    ok = true;
                }
            }
            catch (Exception)
            {
            }

            // With zero datasets ok is true once the enumeration succeeds.
            return ok;
        }

        /// <summary>
        /// Fetches one dataset by its bridge id. On success, Id is copied from the argument. On
        /// failure, dataset stays null.
        /// </summary>
        bool IPVcRecipeManager.GetDataset(int recipeId, int datasetId, out Dataset dataset)
        {
            bool ok = false;
            dataset = null;

            try
            {
                // Set query path and params.
                string query = @"/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/RecipeManager/Products/" + recipeId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/Recipes/" + datasetId.ToString(System.Globalization.CultureInfo.InvariantCulture);
                ok = GetProperties<Dataset>(query, out dataset);
                if (ok)
                {
                    dataset.Id = datasetId; //also set the ID
                }
            }
            catch (Exception)
            {
            }

            return ok;
        }

        /// <summary>
        /// Renames a dataset. The fixed name "Name" is still passed through GetRuntimePropName for
        /// the Dataset type, so the property actually written is the mapped runtime name.
        /// </summary>
        bool IPVcRecipeManager.SetDatasetName(int recipeId, int datasetId, string datasetName)
        {
            bool ok = false;

            try
            {
                // Set query path and params.
                string query = string.Empty;
                query = @"/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/RecipeManager/Products/" + recipeId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/Recipes/" + datasetId.ToString(System.Globalization.CultureInfo.InvariantCulture);

                // Get the name of the property at runtime
                Type type = typeof(Dataset);
                string runtimePropName = string.Empty;
                GetRuntimePropName(type, @"Name", out runtimePropName);

                ok = SetProperty(query, runtimePropName, datasetName);
            }
            catch (Exception)
            {
            }

            return ok;
        }

        /// <summary>
        /// Writes one ingredient's value for one dataset. The path ends at
        /// RecipeValueproxy/{datasetIndex}, which is the same position numbering the readers use,
        /// so the second dataset is position 2. The property name "Value" is sent as is, without
        /// runtime name mapping.
        /// </summary>
        bool IPVcRecipeManager.SetDatasetValue(int recipeId, int ingredientId, int datasetIndex, object datasetValue)
        {
            bool ok = false;

            try
            {
                // Set query path and params.
                string query = string.Empty;
                query = @"/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/RecipeManager/Products/" + recipeId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/Ingredients/" + ingredientId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/RecipeValueproxy/" + datasetIndex.ToString(System.Globalization.CultureInfo.InvariantCulture);

                ok = SetProperty(query, @"Value", datasetValue);
            }
            catch (Exception)
            {
            }

            return ok;
        }

        /// <summary>
        /// Reads the "Value" property by sending CMD_GETPROPERTY directly instead of going through
        /// GetProperty, and takes the first element of the reply's "propvals" array. The method
        /// returns true even when the bridge reports no value, in which case datasetValue stays
        /// null.
        /// </summary>
        bool IPVcRecipeManager.GetDatasetValue(int recipeId, int ingredientId, int datasetIndex, out object datasetValue)
        {
            bool ok = false;
            datasetValue = null;

            try
            {
                // Set query path and params.
                string query = string.Empty;
                // The property list is a JSON array holding one array of names, the same shape
                // that GetScreen builds for two names.
                string propName = @"[[""Value""]]";

                string rspStr = string.Empty;
                query = @"/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/RecipeManager/Products/" + recipeId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/Ingredients/" + ingredientId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/RecipeValueproxy/" + datasetIndex.ToString(System.Globalization.CultureInfo.InvariantCulture);
                rspStr = m_LocalSvc.SendBridgeCommand(query, CMD_GETPROPERTY, propName, REQ_POST);
                if (!IsResponseError(rspStr))
                {
                    JObject rspObj = JObject.Parse(rspStr);
                    JArray propVals = (JArray)rspObj["propvals"];

                    // An empty JSON object in the first slot means the position holds no value.
                    // That case is detected by its text form, and datasetValue is left null.
                    if (propVals[0].ToString().Trim() != @"{}")
                    {
                        // The cast works only for a primitive token, and any other shape throws
                        // into the catch. JValue.Value keeps the JSON type, so a reply of [42]
                        // yields a boxed long 42, not an int.
                        JValue propVal = (JValue)propVals[0];
                        datasetValue = propVal.Value;
                    }

                    ok = true;
                }
            }
            catch (Exception)
            {
            }

            return ok;
        }
        #endregion Methods that call Dataset functions

        #endregion IPVcRecipeManager Members

        #region IPVcScreenManager Members

        #region Methods

        /// <summary>
        /// Lists the application's screens. This method looks up the local service from
        /// m_ServiceProvider on every call instead of using m_LocalSvc, and returns false only when
        /// that service is unavailable. The id in the path is formatted with ToString() and the
        /// current culture, not the invariant culture.
        /// </summary>
        bool IPVcScreenManager.GetScreens(out List<Device> screens)
        {
            bool ok = false;
            screens = new List<Device>();

            // Get local svc.
            IPVcLocalServices localSvcCommunicator = m_ServiceProvider.GetService(typeof(SPVcBridgeServicesLocal)) as IPVcLocalServices;

            if (localSvcCommunicator != null)
            {
                // Set query path and params.
                string query = @"/Applications/" + m_AppId.ToString() + @"/Screens";
                string queryParams = @"[null, null]";

                string rspStr = localSvcCommunicator.SendBridgeCommand(query, CMD_ENUM, queryParams, REQ_POST);
                JObject rspObj = JObject.Parse(rspStr);
                JArray devices = (JArray)rspObj["devices"];

                int id;
                string name;
                // This loop walks the actual "devices" array rather than a count taken from
                // "endIndex", so the number of screens always matches the entries returned.
                for (int i = 0; i < devices.Count; i++)
                {
                    id = (int)devices[i].SelectToken("devId");
                    // The Device name is filled from the entry's "devType" field. No separate name
                    // property is requested.
                    name = (string)devices[i].SelectToken("devType");
                    screens.Add(new Device(id, name));
                }

                ok = true;
            }

            return ok;
        }

        /// <summary>
        /// Fetches two screen properties in one CMD_GETPROPERTY call. The response values are
        /// matched to the requested names purely by position.
        /// </summary>
        bool IPVcScreenManager.GetScreen(int screenId, out string screenName, out int screenNum)
        {
            bool ok = false;
            screenName = string.Empty;
            screenNum = 0;

            // Get local svc.
            IPVcLocalServices localSvcCommunicator = m_ServiceProvider.GetService(typeof(SPVcBridgeServicesLocal)) as IPVcLocalServices;

            if (localSvcCommunicator != null)
            {
                // Set query path and params.
                string query = @"/Applications/" + m_AppId.ToString() + @"/Screens/" + screenId.ToString();

                StringBuilder queryParams = new StringBuilder(); //holds query params (prop names)
                List<string> queryParamsList = new List<string>(); //holds the query param strings in a list

                queryParamsList.Add(@"Name");
                queryParamsList.Add(@"ScreenNum");

                //create string to send to device
                queryParams.Append(@"[[");
                // The first name is written without a separator, and each later one gets a leading
                // comma. For "Name" and "ScreenNum" this produces [["Name","ScreenNum"]]. The list
                // must hold at least one entry, or indexing [0] throws.
                queryParams.Append("\"" + queryParamsList[0] + "\"");
                for (int i = 1; i < queryParamsList.Count; i++)
                {
                    queryParams.Append(",");
                    queryParams.Append("\"" + queryParamsList[i] + "\"");
                }
                queryParams.Append(@"]]");

                string queryParamsStr = queryParams.ToString();

                string rspStr = localSvcCommunicator.SendBridgeCommand(query, CMD_GETPROPERTY, queryParamsStr, REQ_POST);
                JObject rspObj = JObject.Parse(rspStr);
                JArray screen = (JArray)rspObj["propvals"];

                // propvals[0] and propvals[1] follow the order of queryParamsList, so reordering
                // or adding names there requires the same change here.
                screenName = (string)screen[0];
                screenNum = (int)screen[1];

                ok = true;
            }

            return ok;
        }

        /// <summary>
        /// Fills a caller-supplied ScreenMetaObject from the screen node. screenMetaObject must be
        /// non-null, because its UpdateRuntime flag is read before any query runs.
        /// </summary>
        bool IPVcScreenManager.GetScreen(int screenId, ref ScreenMetaObject screenMetaObject)
        {
            bool ok = false;

            // Set query path and params.
            string query = @"/Applications/" + m_AppId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"/Screens/" + screenId.ToString(System.Globalization.CultureInfo.InvariantCulture);

            //set editor to only update configuration cache during retrieve
            bool isRuntimeUpd = screenMetaObject.UpdateRuntime;
            screenMetaObject.UpdateRuntime = false;
            // Because the object is passed by ref, GetPropertiesByRef may fill it or replace it.
            // The Id stamp and the flag restore below apply to whichever object the reference
            // holds afterwards.
            ok = GetPropertiesByRef<ScreenMetaObject>(query, ref screenMetaObject);

            if (ok)
            {
                // Id is stamped only when the retrieve succeeds.
                screenMetaObject.Id = screenId; //also set the ID
            }

            // The saved flag is put back on both the success and failure paths, so the caller's
            // UpdateRuntime setting is unchanged after a normal return.
            screenMetaObject.UpdateRuntime = isRuntimeUpd;

            return ok;
        }

        #endregion Methods

        #endregion
    }
}
