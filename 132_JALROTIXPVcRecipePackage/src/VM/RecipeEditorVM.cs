/*
 * Holds the one recipe an editor shows and keeps its view in step with the runtime recipe and tag
 * services found through the shell's global service provider. InitRuntimeService must run first,
 * because InitRecipeInfo and most later methods call _recipeService and _tagService without a null
 * check. InitRecipeInfo also fills the fixed array of dataset display slots, which every dataset
 * method reads. Datasets live in that array of kDSLimit slots, each marked InUse and given a
 * DispOrder that sets its column order. Ingredients live in a BindingList exposed through a
 * BindingSource. Edits are written to the runtime first and then raise PropertyChanged, while
 * RefreshText and RefreshTagName copy names and tags back from the runtime.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using JALROTIX.CommonLibrary.Runtime.RecipeManager;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcBridgePackage.Interfaces.PVcRecipeManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcTagManager;
using System;
using System.Text.RegularExpressions;

namespace JALROTIX.PVcRecipePackage.VM
{
    /// <summary>
    /// Raises PropertyChanged from the name setters, CreateRecipe, DeleteRecipe and the two refresh
    /// methods, so controls bound to RecipeName, RecipeFileName and RecipeStatusTag reread their
    /// values.
    /// </summary>
    public class RecipeEditorVM : INotifyPropertyChanged
    {
        private string _recipeName;
        private string _recipeFileName;
        private string _recipeStatusTag;
        /// <summary>
        /// Set by InitRecipeInfo and CreateRecipe and cleared by DeleteRecipe; the name setters
        /// only validate and write to the runtime while it is true.
        /// </summary>
        private bool _hasRecipe;

        private IPVcTagManager _tagService;
        /// <summary>
        /// Stays null until InitRuntimeService finds the recipe manager; only RefreshText and
        /// RefreshTagName check it before use.
        /// </summary>
        private IPVcRecipeManager _recipeService = null;
        /// <summary>
        /// The single recipe on display, whose Id every runtime call passes; it is null before a
        /// recipe is loaded and again after DeleteRecipe.
        /// </summary>
        private Recipe _recipe = null;
        /// <summary>
        /// Sets the slot array length and bounds every slot loop; AddIngredients also uses it to
        /// cap the number of ingredients.
        /// </summary>
        public static int kDSLimit = 50;

        /* Ingredient UI Binding data */
        private List<string> _statusTags = new List<string>();
        /// <summary>
        /// Bound to _ingredients in the constructor, so adding to or removing from that list shows
        /// up through IngredientSource.
        /// </summary>
        private BindingSource _ingreBinding = new BindingSource();
        private BindingList<VMIngredient> _ingredients = new BindingList<VMIngredient>();
        public List<VMIngredient> IngredientList
        {
            // ToList builds a new list on each read, so callers get a snapshot whose items are the
            // live VMIngredient objects.
            get { return _ingredients.ToList(); }
        }

        /* Dataset UI Binding data */
        public List<DataSetDispInfo> DatasetList
        {
            // Returns all kDSLimit slots, unused ones included; before InitRecipeInfo each entry
            // is null.
            get { return _dsDispInfo.ToList(); }
        }

        #region Private Members

        /// <summary>
        /// Holds the two type names that AddIngredients accepts as column 2; any other value is
        /// turned into "String".
        /// </summary>
        private List<string> _dataType = new List<string>();
        /// <summary>
        /// Every element is null until InitRecipeInfo creates the slots, so AllocateDSDisplay and
        /// the other slot methods need that call to run first.
        /// </summary>
        private DataSetDispInfo[] _dsDispInfo = new DataSetDispInfo[kDSLimit];

        public RecipeEditorVM()
        {
            // Ingredient binding
            _ingreBinding.DataSource = _ingredients;

            _dataType.Add("String");
            _dataType.Add("Numeric");
        }

        /// <summary>
        /// Asks for the same SPVcBridgeServices object twice and casts it to each interface. If the
        /// tag manager cast fails it returns at once, leaving both services null.
        /// </summary>
        public void InitRuntimeService()
        {
            // attempt to connect with tag service
            IPVcTagManager tagService = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcTagManager;
            if (tagService == null)
            {
                return;
            }
            _tagService = tagService;

            // attempt to connect with recipe service
            IPVcRecipeManager recipeService = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcRecipeManager;
            if (recipeService == null)
            {
                return;
            }
            _recipeService = recipeService;
        }

        public void InitRecipeInfo()
        {
            // Creates one slot per index, named DATASET_ followed by a two-digit number: i = 0
            // gives DATASET_01 and i = 9 gives DATASET_10. The slots are created anew on each
            // call, so no slot starts InUse.
            for (int i = 0; i < kDSLimit; i++)
            {
                string dsname = "DATASET_";
                if (i+1 < 10)
                {
                    dsname += "0" + (i+1);
                }
                else
                {
                    dsname += (i + 1);
                }
                _dsDispInfo[i] = new DataSetDispInfo(dsname);
                // The starting order equals the slot position; GetDatasets and AddDataset later
                // decide which slots are in use.
                _dsDispInfo[i].DispOrder = i + 1;
            }

            // get recipe count
            int recipecount = 0;
            // When GetRecipeCount returns false, _hasRecipe keeps whatever value it had before.
            if (_recipeService.GetRecipeCount(out recipecount))
            {
                if (recipecount > 0)
                {
                    _hasRecipe = true;
                }
                else
                {
                    _hasRecipe = false;
                }
            }

            if (_hasRecipe)
            {
                // get recipe
                List<Recipe> recipes = new List<Recipe>();
                // The return value is ignored; only the count of the returned list decides whether
                // a recipe is loaded.
                _recipeService.GetRecipes(out recipes);
                if (recipes.Count > 0)
                {
                    // Only the first recipe the runtime returns is shown, even when it holds more.
                    _recipe = recipes[0];   // We only have one Recipe at a time

                    _recipeName = _recipe.Name;
                    _recipeFileName = _recipe.FileName;
                    _recipeStatusTag = _recipe.StatusTag;

                    // GetIngredients appends to _ingredients and claims slots in the array just
                    // created.
                    GetIngredients();
                }
            }
            else
            {
                _recipeName = "";
                _recipeFileName = "";
                _recipeStatusTag = "";
            }
            // Status tags load whether or not a recipe exists, so _tagService must already be set.
            GetAvailableTags();
        }

        /// <summary>
        /// Empties and refills the shared _statusTags list, so every reader of AvailableStatusTags
        /// sees the same list object with the current tag names.
        /// </summary>
        private void GetAvailableTags()
        {
            _statusTags.Clear();

            List<string> tagNames;
            // The return value is ignored; tagNames is used whatever the call reports.
            _tagService.GetAllTagNames(out tagNames);
            _statusTags.AddRange(tagNames.ToList());
        }

        public bool HasRecipe
        {
            get { return _hasRecipe; }
        }

        /// <summary>
        /// Returns -1 when the recipe manager cannot be found, 1 when the runtime accepts the value
        /// and 0 when it rejects it. The setters treat anything other than 1 as a failure. It looks
        /// the service up again on each call instead of using _recipeService, and it reads
        /// _recipe.Id, so a recipe must be loaded.
        /// </summary>
        protected int SetRuntimeProperty(string name, object value)
        {
            IPVcRecipeManager recipeService = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcRecipeManager;
            if (recipeService == null)
            {
                return -1;
            }

            bool ret = recipeService.SetRecipeProperty(_recipe.Id, name, value);
            if (ret)
            {
                return 1;
            }

            return 0;
        }

        public string RecipeName
        {
            get { return _recipeName; }

            set
            {
                // This default message covers an empty or illegal name; IsValidInputName swaps in
                // the length message when the name is too long.
                string errorMessage = PVcRecipePkgStrRes.InvalidRecipeNameMessage;
                // Null counts as empty, and trimming turns "  Mix1 " into "Mix1" before
                // validation.
                string newName = value ?? string.Empty;
                newName = newName.Trim();

                // With no recipe the value is dropped and the name becomes empty without
                // validation. DeleteRecipe depends on this after it clears _hasRecipe, since an
                // empty name would otherwise throw.
                if (_hasRecipe)
                {
                    // Verify the name is valid
                    if (!IsValidInputName(newName, ref errorMessage, true))
                    {
                        throw new Exception(errorMessage);
                    }

                    // if change any value 
                    if (String.Compare(newName, _recipeName) != 0)
                    {
                        _recipeName = newName;

                        // Set to Recipe property
                        if (SetRuntimeProperty("Name", newName) != 1)
                        {
                            throw new Exception(errorMessage);
                        }
                    }
                }
                else
                {
                    _recipeName = "";
                }
                // Raised even when the name did not change.
                NotifyPropertyChanged("RecipeName");
            }
        }

        public string RecipeFileName
        {
            get { return _recipeFileName; }

            set
            {
                // Follows the same steps as RecipeName but writes the runtime "FileName" property
                // and reports file-name messages on failure.
                string errorMessage = PVcRecipePkgStrRes.InvalidFileNameMessage;
                string newName = value ?? string.Empty;
                newName = newName.Trim();

                if (_hasRecipe)
                {
                    // Verify the name is valid
                    if (!IsValidInputName(newName, ref errorMessage, false))
                    {
                        throw new Exception(errorMessage);
                    }

                    // if change any value 
                    if (String.Compare(newName, _recipeFileName) != 0)
                    {
                        _recipeFileName = newName;

                        // Set to Recipe property
                        if (SetRuntimeProperty("FileName", newName) != 1)
                        {
                            throw new Exception(errorMessage);
                        }
                    }
                }
                else
                {
                    _recipeFileName = "";
                }
                NotifyPropertyChanged("RecipeFileName");
            }
        }

        public string RecipeStatusTag
        {
            get { return _recipeStatusTag; }

            set
            {
                // No trimming, validation or _hasRecipe check happens here. The field changes only
                // when the runtime accepts the value, but the notification is raised anyway, so a
                // bound control rereads the old tag after a rejected write.
                if (SetRuntimeProperty("StatusTag", value) == 1)
                {
                    _recipeStatusTag = value;
                }
                NotifyPropertyChanged("RecipeStatusTag");
            }
        }

        /// <summary>
        /// Returns false for an empty name and leaves the caller's message as it is. A name over 31
        /// characters also fails, with errorText set to the recipe-name or file-name length message
        /// according to isRecipeName. Otherwise the name fails on the first character outside the
        /// allowed set.
        /// </summary>
        private bool IsValidInputName(string name, ref string errorText, bool isRecipeName)
        {
            if (name == string.Empty)
            {
                return false;
            }

            // The limit is inclusive: a 31-character name passes this check and a 32-character one
            // fails.
            if (name.Length > 31)
            {
                errorText = PVcRecipePkgStrRes.MaximumRecipeFileNameMessage;
                if (isRecipeName == true)
                {
                    errorText = PVcRecipePkgStrRes.MaximumRecipeNameMessage;
                }

                return false;
            }

            // Every character must be a letter, a digit or one of $, ', @, !, (, ), comma, -, _.
            for (int i = 0; i < name.Length; ++i)
            {
                char c = name[i];
                bool isNumber = false;
                bool isSpecial = false;
                bool isValidChar = false;
                if (c == '0' || c == '1' || c == '2' || c == '3' || c == '4' ||
                    c == '5' || c == '6' || c == '7' || c == '8' || c == '9')
                {
                    isNumber = true;
                }

                if ( c == '$' || c == '\'' || c == '@' || c == '!' || c == '(' || c == ')'
                    || c == ',' || c == '-' || c == '_')
                {
                    isSpecial = true;
                }

                // The letter test covers ASCII ranges only, so accented letters fail. A space
                // inside the name fails too, because the setters trim only the ends: "Batch_A(2)"
                // passes and "Batch A" fails.
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'))
                {
                    isValidChar = true;
                }

                if (!isNumber && !isSpecial && !isValidChar)
                {
                    return false;
                }
            }

            return true;
        }

        public List<string> AvailableStatusTags
        {
            get
            {
                // The tag list is fetched from the tag service again on every read.
                GetAvailableTags();
                return _statusTags;
            }
        }

        public BindingSource IngredientSource
        {
            get { return _ingreBinding; }
        }

        public List<string> DataTypes
        {
            get { return _dataType; }
        }

        /// <summary>
        /// Hands out the slot array itself rather than a copy, so callers can change slots
        /// directly; SetDatasetName runs its duplicate query through this property.
        /// </summary>
        public DataSetDispInfo[] DataSetDispInfo
        {
            get { return _dsDispInfo; }
        }

        public void CreateRecipe()
        {
            // Don't need to perform much check because the Create menu item is enabled only
            // when there are no recipe present. Even the user can create multiple recipe
            // or there are recipes in the system, we only display one recipe at a time.
            int id;
            // When the runtime cannot create a recipe, nothing in the view model changes.
            if (_recipeService.CreateRecipe(out id))
            {
                _hasRecipe = true;

                // retrieve the recipe
                _recipeService.GetRecipe(id, out _recipe);
                _recipeName = _recipe.Name;
                _recipeFileName = _recipe.FileName;
                _recipeStatusTag = _recipe.StatusTag;

                // All three are raised because a new recipe replaces every displayed value at
                // once.
                NotifyPropertyChanged("RecipeName");
                NotifyPropertyChanged("RecipeFileName");
                NotifyPropertyChanged("RecipeStatusTag");

                // get all the ingredient too
                GetIngredients();
            }
        }

        /// <summary>
        /// Wraps each runtime ingredient and appends it to _ingredients. It then places the runtime
        /// datasets into free slots in the order they are returned.
        /// </summary>
        private void GetIngredients()
        {
            int ingreSize = _recipe.IngredientCount;
            int dsSize = _recipe.DatasetCount;

            List<Ingredient> ingres = new List<Ingredient>();
            // The return value is ignored; an empty list simply adds no ingredients.
            _recipeService.GetIngredients(_recipe.Id, out ingres);
            foreach (Ingredient item in ingres)
            {
                VMIngredient vmIngres = GetVMIngredient(item);
                _ingredients.Add(vmIngres);
            }

            // Get dataset
            List<Dataset> datasets = new List<Dataset>();
            _recipeService.GetDatasets(_recipe.Id, out datasets);
            // Each search starts just after the last slot claimed, so datasets take consecutive
            // slots. On a fresh array, three datasets land in slots 0 to 2, named DATASET_01 to
            // DATASET_03, with DispOrder 1 to 3 set by InitRecipeInfo.
            int prevInternalIdx = 0;
            foreach (Dataset ds in datasets)
            {
                int id = ds.Id;
                string name = ds.Name;

                // Get DS UI
                int internalIdx = AllocateDSDisplay(prevInternalIdx);
                // AllocateDSDisplay returns -1 once no slot is free, and any dataset past that
                // point is not shown.
                if (0 <= internalIdx && internalIdx < kDSLimit)
                {
                    _dsDispInfo[internalIdx].DisplayName = name;
                    _dsDispInfo[internalIdx].Id = id;
                    prevInternalIdx = internalIdx + 1;
                }
            }
        }

        /// <summary>
        /// First-fit search from init: it marks the first free slot InUse and returns its index. It
        /// returns -1 when none is free, or straight away when init is kDSLimit or more.
        /// </summary>
        private int AllocateDSDisplay(int init)
        {
            int retIndex = -1;
            for(int index = init; index < kDSLimit; index++)
            {
                if (!_dsDispInfo[index].InUse)
                {
                    retIndex = index;
                    _dsDispInfo[index].InUse = true;
                    break;
                }
            }
            return retIndex;
        }

        /// <summary>
        /// Builds a VMIngredient from a runtime ingredient. Dataset values are matched by position:
        /// the value at list index i goes to slot DATASET_{i+1}, not to a dataset looked up by Id.
        /// </summary>
        private VMIngredient GetVMIngredient(Ingredient item)
        {
            // Igredient
            VMIngredient vmIngres = new VMIngredient(this, _recipe.Id, item.Name);
            vmIngres.SetMax(item.MaxValue);
            vmIngres.SetMin(item.MinValue);
            vmIngres.SetTag(item.Tag);
            vmIngres.Id = item.Id;

            vmIngres.SetDataType((IngredientDT)item.DataType);
            
            List<object> datasetValues = item.DatasetValues;
            int i = 0;
            foreach (object ds in datasetValues)
            {
                string dsname = "DATASET_";
                if (i+1 < 10)
                {
                    dsname += "0" +(i+1);
                }
                else
                {
                    dsname += (i + 1);
                }

                // Null values are skipped, but i still advances, so the later values keep their
                // slot positions; values null, 5 set only DATASET_02.
                if (ds != null)
                {
                    vmIngres.setDataSetValue(dsname, ds);
                }
                i++;
            }

            return vmIngres;
        }


        /// <summary>
        /// The return value of the runtime delete is ignored, and the view is cleared whatever the
        /// result.
        /// </summary>
        public void DeleteRecipe()
        {
            _recipeService.DeleteRecipe(_recipe.Id);

            // Clear all the display data
            _hasRecipe = false;
            // _hasRecipe is cleared first so these setters take the no-recipe branch and store
            // empty strings without validating or calling the runtime.
            RecipeName = "";
            RecipeFileName = "";
            // The field is set directly because the RecipeStatusTag setter would call
            // SetRuntimeProperty for the recipe being removed.
            _recipeStatusTag = "";
            NotifyPropertyChanged("RecipeStatusTag");

            _ingredients.Clear();
            // Slots are only marked free here; their display names and orders stay until they are
            // reused.
            for (int i = 0; i < kDSLimit; i++)
            {
                _dsDispInfo[i].InUse = false;
            }

            // From here on, every method that reads _recipe.Id needs CreateRecipe or
            // InitRecipeInfo to load a recipe first.
            _recipe = null;         // Clear the recipe
        }

        /// <summary>
        /// The runtime creates an ingredient with its own default values; it is read back and
        /// wrapped so the new row shows those values.
        /// </summary>
        public void AddIngredient()
        {
            int id;
            _recipeService.AddIngredient(_recipe.Id, out id);
            Ingredient item;
            if (_recipeService.GetIngredient(_recipe.Id, id, out item))
            {
                VMIngredient vmIngres = GetVMIngredient(item);
                _ingredients.Add(vmIngres);
            }
        }

        /// <summary>
        /// Each record holds, in order, name, tag, data type, minimum, maximum and then one value
        /// per dataset. The dataset columns map to datasets by display order.
        /// </summary>
        public void AddIngredients(List<List<string>> ingreRecords)
        {
            // ingredient name + tag + datatype + min + max + cols of DSs
            List<DataSetDispInfo> ds = GetDSByDispOrder();
            foreach (List<string> ingreRecord in ingreRecords)
            {
                // Stops adding records once the ingredient count reaches kDSLimit; any remaining
                // records are ignored.
                if (_ingredients.Count >= kDSLimit)
                {
                    break;
                }

                string name = "";
                string tagname = "";
                string dataType = "";
                double? dataMinValue = null;
                double? dataMaxValue = null;
                List<string> values = new List<string>();

                int valcount = ingreRecord.Count;
                // Fields come from their column position. A record shorter than five columns
                // leaves the later fields at their defaults: empty strings, a null minimum and
                // maximum, and no dataset values.
                for (int i = 0; i < valcount; i++)
                {
                    string value = ingreRecord[i];
                    switch (i)
                    {
                        case 0:
                            name = value;
                            break;
                        case 1:
                            tagname = value;
                            break;
                        case 2:
                            dataType = value;
                            // The test is case-sensitive, so "numeric" or any unknown type is
                            // stored as "String".
                            if (dataType != "Numeric" && dataType != "String")
                            {
                                dataType = "String";
                            }

                            break;
                        case 3:
                            // This relies on column 2 having been read earlier in the same record.
                            // Minimum and maximum are parsed only for Numeric, and text that does
                            // not parse leaves them null.
                            if (dataType == "Numeric")
                            {
                                double dval;
                                if (double.TryParse(value, out dval))
                                {
                                    dataMinValue = dval;
                                }
                            }
                            break;
                        case 4:
                            if (dataType == "Numeric")
                            {
                                double dval;
                                if (double.TryParse(value, out dval))
                                {
                                    dataMaxValue = dval;
                                }
                            }
                            break;
                        default:
                            // Every column from index 5 onward is a dataset value, in display
                            // order.
                            values.Add(value);
                            break;
                    }
                }

                // Add Ingredient
                int id;
                _recipeService.AddIngredient(_recipe.Id, out id);
                Ingredient item;
                // The runtime read only confirms the new ingredient exists; the view row takes its
                // values from the record, not from item.
                if (_recipeService.GetIngredient(_recipe.Id, id, out item))
                {
                    VMIngredient vmIngres = new VMIngredient(this, _recipe.Id, name);
                    vmIngres.Id = id;
                    vmIngres.Name = name;
                    vmIngres.TagName = tagname;
                    vmIngres.DataType = dataType;
                    vmIngres.MinValue = dataMinValue;
                    vmIngres.MaxValue = dataMaxValue;
                    // Uses the smaller of the two counts: three displayed datasets and five value
                    // columns set three values and drop two, while one value column sets only the
                    // first dataset.
                    int errSize =  ds.Count <= values.Count ? ds.Count : values.Count;
                    for (int ii = 0; ii < errSize; ii++)
                    {
                        vmIngres.setDataSetValue(ds[ii].Name, values[ii]);
                    }
                    _ingredients.Add(vmIngres); 
                }
            }
        }

        /// <summary>
        /// An ingredient leaves the view only when the runtime confirms its deletion; the others
        /// stay listed.
        /// </summary>
        public void DeleteIngredients(List<VMIngredient> ingres)
        {
            foreach (VMIngredient ingre in ingres)
            {
                if (_recipeService.DeleteIngredient(_recipe.Id, ingre.Id))
                {
                    _ingredients.Remove(ingre);
                }
            }
        }

        /// <summary>
        /// Returns the slot given to the new dataset, or null when the runtime add fails or no slot
        /// is free.
        /// </summary>
        public DataSetDispInfo AddDataset()
        {
            // Get Dataset available for assignment.
            DataSetDispInfo dispinfo = null;

            int id;
            if (_recipeService.AddDataset(_recipe.Id, out id))
            {
                int dscount;
                _recipeService.GetDatasetCount(_recipe.Id, out dscount);

                Dataset dsentry;
                _recipeService.GetDataset(_recipe.Id, id, out dsentry);
                // The search starts at 0, so a slot freed by DelDataset can be reused and a slot's
                // position need not match its display order.
                int intoIdx = AllocateDSDisplay(0);
                if (0 <= intoIdx && intoIdx < kDSLimit)
                {
                    _dsDispInfo[intoIdx].Id = id;
                    _dsDispInfo[intoIdx].DisplayName = dsentry.Name;
                    // The runtime count after the add puts the new dataset last: with two datasets
                    // already shown, the new one gets DispOrder 3.
                    _dsDispInfo[intoIdx].DispOrder = dscount;
                    dispinfo = _dsDispInfo[intoIdx];
                }
            }

            return dispinfo;
        }

        /// <summary>
        /// dsname is a slot name such as DATASET_03, not a display name. On a successful runtime
        /// delete the slot gets its slot name back as its display name and is freed. Each
        /// ingredient's value at that slot's index is also cleared.
        /// </summary>
        public void DelDataset(string dsname)
        {
            for (int i = 0; i < kDSLimit; i++)
            {
                if (_dsDispInfo[i].Name == dsname)
                {
                    if (!_recipeService.DeleteDataset(_recipe.Id, _dsDispInfo[i].Id))
                    {
                        // A failed runtime delete leaves the slot and every value as they were.
                        break;
                    }

                    _dsDispInfo[i].DisplayName = dsname;
                    _dsDispInfo[i].InUse = false;

                    foreach (VMIngredient ingredient in _ingredients)
                    {
                        ingredient.DataSets[i].Value = "";
                    }
                    break;
                }
            }

            // Runs even when no slot matched, which only renumbers the slots still in use.
            PackDSDispOrder();
        }

        /// <summary>
        /// Gives the in-use slots orders 1, 2, 3 and so on by slot index, not by their previous
        /// order. Slots holding orders 1, 2 and 3 become 1 and 2 once the middle one is freed.
        /// </summary>
        private void PackDSDispOrder()
        {
            int disporder = 1;
            for (int i = 0; i < kDSLimit; i++)
            {
                if (_dsDispInfo[i].InUse)
                {
                    _dsDispInfo[i].DispOrder = disporder++;
                }
            }
        }

        /// <summary>
        /// Matches on slot name whether or not the slot is in use, and returns 0 when no slot has
        /// that name.
        /// </summary>
        public int GetDSDisplayOrder(string dsname)
        {
            int retOrder = 0;
            for (int i = 0; i < kDSLimit; i++)
            {
                if (_dsDispInfo[i].Name == dsname)
                {
                    retOrder = _dsDispInfo[i].DispOrder;
                    break;
                }
            }
            return retOrder;
        }

        /// <summary>
        /// Returns only the in-use slots, sorted by DispOrder through InsertDSDispInOrder.
        /// </summary>
        private List<DataSetDispInfo> GetDSByDispOrder()
        {
            List<DataSetDispInfo> orderedDS = new List<DataSetDispInfo>();
            foreach (DataSetDispInfo dsDisp in _dsDispInfo)
            {
                if (dsDisp.InUse)
                {
                    InsertDSDispInOrder(orderedDS, dsDisp);
                }
            }

            return orderedDS;
        }

        /// <summary>
        /// Keeps orderedDS ascending by DispOrder. An empty list takes the entry directly, a new
        /// smallest value goes first and a new largest goes last. Otherwise the entry goes before
        /// the first larger one: inserting 2 into [1, 4] gives [1, 2, 4].
        /// </summary>
        private void InsertDSDispInOrder(List<DataSetDispInfo> orderedDS, DataSetDispInfo dsDisp)
        {
            // General insert method.
            if (orderedDS.Count == 0)
            {
                orderedDS.Add(dsDisp);
                return;
            }
            
            int count = orderedDS.Count;
            if (dsDisp.DispOrder < orderedDS[0].DispOrder)
            {
                orderedDS.Insert(0, dsDisp);
                return;
            }

            if (dsDisp.DispOrder > orderedDS[count - 1].DispOrder)
            {
                orderedDS.Add(dsDisp);
                return;
            }

            for (int i = 0; i < count; i++)
            {
                if (dsDisp.DispOrder < orderedDS[i].DispOrder)
                {
                    orderedDS.Insert(i, dsDisp);
                    return;
                }
            }
        }

        public bool SetDatasetName(string dsname, string dispName, out string errorMsg)
        {
            errorMsg = string.Empty;

            // Check for dataset name validity
            bool inValid = IsValidDataSetName(dispName);
            // IsValidDataSetName returns true for a usable name, so this branch handles the
            // unusable case.
            if (!inValid)
            {
                errorMsg = PVcRecipePkgStrRes.InvalidDSNameError;
                return false;
            }

            // The query excludes the slot being renamed, so keeping its current name is not a
            // duplicate. The comparison is case-sensitive, so "Mix" and "mix" can both exist.
            IEnumerable<DataSetDispInfo> dupName =
                from element in this.DataSetDispInfo
                where element.DisplayName == dispName && element.InUse == true && element.Name != dsname
                select element;
            int dupSize = dupName.Count<DataSetDispInfo>();
            if (dupSize > 0)
            {
                errorMsg = PVcRecipePkgStrRes.DuplicateDSNameError;
                return false;
            }

            // Set to runtime
            for (int i = 0; i < kDSLimit; i++)
            {
                if (_dsDispInfo[i].Name == dsname)
                {
                    // The local display name changes only after the runtime accepts the new name.
                    if (!_recipeService.SetDatasetName(_recipe.Id, _dsDispInfo[i].Id, dispName))
                    {
                        break;
                    }
                    _dsDispInfo[i].DisplayName = dispName;
                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// Accepts a non-empty name made only of ASCII letters, digits, underscore and hyphen, with
        /// no length limit: "Batch-1_A" passes and "Batch 1" fails.
        /// </summary>
        public static bool IsValidDataSetName(string dsName)
        {
            if (string.IsNullOrEmpty(dsName))
            {
                return false;
            }

            bool ret = true;
            Regex rgx = new Regex("^[a-zA-Z0-9_-]*$");
            if (!rgx.IsMatch(dsName))
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Counts in-use slots, not datasets reported by the runtime.
        /// </summary>
        public int DataSetCount()
        {
            int count = 0;
            for (int i = 0; i < kDSLimit; i++)
            {
                if (_dsDispInfo[i].InUse)
                {
                    count++;
                }
            }

            return count;
        }

        public int IngredientCount()
        {
            return _ingredients.Count;
        }

        /// <summary>
        /// Builds one CRLF-ended line per ingredient: name, tag and type separated by commas, then
        /// "DisplayName: value " for each in-use slot. The slots follow slot index rather than
        /// display order.
        /// </summary>
        public string GetIngredientInfo()
        {
            string retInfo = "";
            foreach (VMIngredient ingredient in _ingredients)
            {
                string name = ingredient.Name;
                string tag = ingredient.TagName;
                string type = ingredient.DataType;

                // DSs
                string dss = "";
                for (int dsI = 0; dsI < kDSLimit; dsI++)
                {
                    if (_dsDispInfo[dsI].InUse)
                    {
                        // The ingredient's DataSets list is read at the slot's index, the same way
                        // DelDataset clears values.
                        object val = ingredient.DataSets[dsI].Value;
                        string dsDispName = _dsDispInfo[dsI].DisplayName;
                        dss = dss + dsDispName + ": " + val + " ";
                    }
                }
                retInfo = retInfo + name + ", " + tag + ", " + type + ", " + dss + "\r\n";
            }
            return retInfo;
        }

        /// <summary>
        /// Ingredient name + tag + datatype + min + max + cols of DS ordered by display order
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetIngreInfo(int id)
        {
            // Returns a tab-separated line in the column order AddIngredients reads, with dataset
            // values in display order and a tab after the last one. It returns an empty string
            // when no ingredient has the id.
            string retInfo = "";
            foreach (VMIngredient ingredient in _ingredients)
            {
                if (ingredient.Id == id)
                {
                    string name = ingredient.Name;
                    string tag = ingredient.TagName;
                    string type = ingredient.DataType;
                    double? min = ingredient.MinValue;
                    double? max = ingredient.MaxValue;

                    List<DataSetDispInfo> ds = GetDSByDispOrder();
                    string dss = "";
                    for (int dsI = 0; dsI < ds.Count; dsI++)
                    {
                        object val = ingredient.getDataSetValue(ds[dsI].Name);
                        dss = dss + val + "\t";
                    }

                    // Only Numeric rows print a minimum and maximum; a null double? adds nothing
                    // to the string, so that column stays empty.
                    if (ingredient.DataTypeValue == IngredientDT.Numeric)
                    {
                        retInfo = name + "\t" + tag + "\t" + type + "\t" + min + "\t" + max + "\t" + dss;
                    }
                    else
                    {
                        retInfo = name + "\t" + tag + "\t" + type + "\t" + string.Empty + "\t" + string.Empty + "\t" + dss;
                    }
                    break;
                }
            }

            return retInfo;
        }

        /// <summary>
        /// Copies names from the runtime, but only while the runtime's first recipe still has the
        /// displayed recipe's Id. It updates the recipe name first, then each ingredient name, then
        /// the display name of each in-use slot.
        /// </summary>
        public void RefreshText()
        {
            if (_recipe == null)
            {
                return;
            }

            // process recipe name first
            bool ingredientAffect = false;
            List<Recipe> recipes;
            if (_recipeService != null &&
                _recipeService.GetRecipes(out recipes)
                && recipes.Count > 0)
            {
                if (_recipe.Id == recipes[0].Id)
                {
                    _recipe.Name = recipes[0].Name;
                    _recipeName = _recipe.Name;
                    NotifyPropertyChanged("RecipeName");
                    ingredientAffect = true;
                }
            }

            if (!ingredientAffect)
            {
                return;
            }

            // Update Ingredient
            for (int i = 0; i < _ingredients.Count; i++)
            {
                Ingredient newIngredient;
                if (_recipeService != null &&
                    _recipeService.GetIngredient(_recipe.Id, _ingredients[i].Id, out newIngredient))
                {
                    _ingredients[i].SetName(newIngredient.Name);
                }
            }

            // Update DS name
            List<Dataset> datasets;
            if (_recipeService != null &&
                _recipeService.GetDatasets(_recipe.Id, out datasets))
            {
                IEnumerable<DataSetDispInfo> inUse =
                    from item in _dsDispInfo
                    where (item.InUse == true)
                    select item;

                if (inUse != null)
                {
                    foreach (DataSetDispInfo dispInfo in inUse)
                    {
                        IEnumerable<Dataset> ds =
                            from item in datasets
                            where (item.Id == dispInfo.Id)
                            select item;

                        // A slot is renamed only when exactly one runtime dataset has its Id;
                        // otherwise it keeps its display name.
                        if (ds != null && ds.Count() == 1)
                        {
                            dispInfo.DisplayName = ds.First().Name;
                        }
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Works like RefreshText but copies the recipe status tag and each ingredient's tag, and
        /// leaves dataset names alone.
        /// </summary>
        public void RefreshTagName()
        {
            if (_recipe == null)
            {
                return;
            }

            // process recipe status tag first
            bool ingredientAffect = false;
            List<Recipe> recipes;
            if (_recipeService != null &&
                _recipeService.GetRecipes(out recipes)
                && recipes.Count > 0)
            {
                if (_recipe.Id == recipes[0].Id)
                {
                    _recipe.StatusTag = recipes[0].StatusTag;
                    _recipeStatusTag = _recipe.StatusTag;
                    NotifyPropertyChanged("RecipeStatusTag");
                    ingredientAffect = true;
                }
            }

            if (!ingredientAffect)
            {
                return;
            }

            // Update Ingredient
            for (int i = 0; i < _ingredients.Count; i++)
            {
                Ingredient newIngredient;
                if (_recipeService != null &&
                    _recipeService.GetIngredient(_recipe.Id, _ingredients[i].Id, out newIngredient))
                {
                    _ingredients[i].SetTag(newIngredient.Tag);
                }
            }

        }

        #endregion

        #region Notify Property Changed
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion
    }
}
