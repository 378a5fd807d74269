/*
 * Provides static helpers that find IEC 61131 elements (the resource, POUs and variables) in the
 * first CCW project of the open solution, and read the project selected in the IDE hierarchy.
 * Variable lookups parse names of the form name@POU, pick a global or local search and resolve
 * array elements through their parent variable. Image-info helpers and the mark/unmark helpers
 * each fetch a provider service per call and pass it the resolved resource or variable. Most
 * lookups return null when a step finds nothing, while the name and marking queries throw on null
 * input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalveLia.Acf.Control.Iec61131;
using ZalveLia.Acf.Core.Authoring;
using ZalveLia.Acf.VsxBase.Hierarchy;
using Microsoft.VisualStudio.Shell;
using SELDALOR.Logger;
using ZalveLia.Acf.Control;
using ZalveLia.Acf;
using ZalveLia.ZalveLia5.Control;
using ZalveLia.ZalveLia5.Internal.Control;
using ZalveLia.CCW.RMD.Vsx;
using ZalveLia.Acf.VsxBase.Shell;

namespace TorvaZa.ConnectedComponentsWorkbench.CCWUtilities
{
    public static class AcfUtil
    {
        /// <summary>
        /// Created on first access through the Logger property and then reused for the class's
        /// error reporting.
        /// </summary>
        private static CCWLogger logger;

        private static CCWLogger Logger
        {
            get
            {
                if (logger == null)
                {
                    // GetCurrentMethod runs inside the getter, so DeclaringType is this class and
                    // the logger is keyed to it.
                    logger = CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                }

                return logger;
            }
        }

        /// <summary>
        /// Check if a specific variable is sub element of others.
        /// </summary>
        /// <param name="variable">Variable name.</param>
        /// <returns>Is or not.</returns>
        private static bool IsSubElement(string variable)
        {
            // Both brackets need only appear somewhere in the name; their order and contents are
            // not checked, so "arr[1]" and "a]b[" both count.
            if (variable.Contains("[") && variable.Contains("]"))
            {
                // It's a sub element of array (like arr[1])
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get parent name of an array sub element. 
        /// </summary>
        /// <param name="variable">Variable name.</param>
        /// <returns>parent name.</returns>
        private static string GetArrayParentName(string variable)
        {
            // Stays empty unless both brackets are present, so callers get an empty parent name
            // for plain variables.
            var parent = string.Empty;
            if (variable.Contains("[") && variable.Contains("]"))
            {
                // It's a sub element of array (like arr[1])
                parent = variable.Substring(0, variable.IndexOf('['));
            }

            return parent;
        }

        /// <summary>
        /// Get the first resource of the first configuration of the first project.
        /// </summary>
        /// <returns>Resource object.</returns>
        internal static IAcfResource GetResource()
        {
            IEnumerable<IAcfConfiguration> configs = null;
            IEnumerable<IAcfResource> resources = null;

            // Each step takes only the first item, so with several CCW projects, configurations or
            // resources, any beyond the first are never reached.
            var ccwProjs = SolutionItemsUtil.GetCCWProjects();
            var sprojs = (ccwProjs?.FirstOrDefault() != null) ? ccwProjs.FirstOrDefault().CamProject : null;
            if (sprojs != null)
            {
                configs = sprojs.GetCollectionsItems<IAcfConfiguration>().Select(el => el);
            }

            // A null or empty configuration list leaves resources null, and the final
            // null-conditional then returns null instead of throwing.
            var config = configs?.FirstOrDefault();
            if (config != null)
            {
                resources = config.GetCollectionsItems<IAcfResource>();
            }

            return resources?.FirstOrDefault();
        }

        /// <summary>
        /// Get IAcfVariable according its name.
        /// Rx IDE internal access API: IAcfResource.Variables["EDT@MAIN"]
        /// </summary>
        /// <param name="acfResource">IAcfResource object.</param>
        /// <param name="variable">Variable name.</param>
        /// <returns>IAcfVariable object instance.</returns>
        private static IAcfVariable GetGlobalAcfVariable(IAcfResource acfResource, string variable)
        {
            IAcfVariable acfVar = null;
            var isArraySubElement = IsSubElement(variable);
            // Only the resource's own variable collection is searched here; POU-level variables
            // are handled by GetLocalAcfVariable.
            var vars = acfResource.GetCollectionsItems<IAcfVariable>();
            if (vars.Count() > 0)
            {
                if (isArraySubElement == false)
                {
                    // Not a sub element of array
                    var v = vars.Where(g => string.Equals(g.Name, variable, StringComparison.OrdinalIgnoreCase));
                    if (v.Count() > 0)
                    {
                        acfVar = v.First();
                    }
                }
                else
                {
                    // Get array parent first
                    var parentArray = GetArrayParentName(variable);
                    // The element is located through its parent: "arr[1]" searches for a variable
                    // named "arr".
                    var parent = vars.Where(g => string.Equals(g.Name, parentArray, StringComparison.OrdinalIgnoreCase));
                    if (parent.Count() > 0)
                    {
                        var arrElem = parent.First();
                        // The parent's data type is cast to IAcfFieldCollectionProvider and its
                        // Fields read directly, so this branch expects that provider to be
                        // present.
                        foreach (IAcfField field in ((arrElem.DataType as IAcfFieldCollectionProvider)).Fields)
                        {
                            // The candidate is the parent name joined directly to the field name,
                            // with no separator added; on a case-insensitive match the parent
                            // variable itself is returned, not a field object.
                            var var2 = parentArray + field.Name;
                            if (string.Equals(var2, variable, StringComparison.OrdinalIgnoreCase))
                            {
                                return arrElem;
                            }
                        }
                    }
                }
            }

            // Null when the resource has no variables, no name matches or no field name joins to
            // the requested name.
            return acfVar;
        }

        /// <summary>
        /// Get local variable via specified pou name and variable name.
        /// </summary>
        /// <param name="acfResource">IAcfResource object.</param>
        /// <param name="variable">Variable name.</param>
        /// <param name="parentName">Pou name.</param>
        /// <remarks>There is no prefix char for local variable.</remarks>
        /// <returns>IAcfVariable object instance.</returns>
        private static IAcfVariable GetLocalAcfVariable(IAcfResource acfResource, string variable, string parentName)
        {
            IAcfVariable acfVar = null;

            var isArraySubElement = IsSubElement(variable);
            var pous = acfResource.GetCollectionsItems<IAcfPou>();
            // The POU is matched case-insensitively by name; if none matches, null is returned
            // without searching further.
            var pou = pous.Where(g => string.Equals(g.Name, parentName, StringComparison.OrdinalIgnoreCase));
            if (pou.Count() > 0)
            {
                if (isArraySubElement == false)
                {
                    var p = pou.First();
                    var vars = p.GetCollectionsItems<IAcfVariable>();
                    var v = vars.Where(g => string.Equals(g.Name, variable, StringComparison.OrdinalIgnoreCase));
                    if (v.Count() > 0)
                    {
                        acfVar = v.First();
                    }
                }
                else
                {
                    // Get array parent first
                    var parentArray = GetArrayParentName(variable);
                    // Mirrors the global array lookup, but searches only the variables of the
                    // first matching POU.
                    var vars = pou.First().GetCollectionsItems<IAcfVariable>();
                    var parent = vars.Where(g => string.Equals(g.Name, parentArray, StringComparison.OrdinalIgnoreCase));
                    if (parent.Count() > 0)
                    {
                        var arrElem = parent.First();
                        foreach (IAcfField field in ((arrElem.DataType as IAcfFieldCollectionProvider)).Fields)
                        {
                            var var2 = parentArray + field.Name;
                            if (string.Equals(var2, variable, StringComparison.OrdinalIgnoreCase))
                            {
                                return arrElem;
                            }
                        }
                    }
                }
            }

            return acfVar;
        }

        /// <summary>The POUs of the resource.</summary>
        public static IEnumerable<IAcfPou> GetResourcePous(IAcfResource resource)
        {
            // A null resource also gives null here, so both null and non-provider resources yield
            // an empty sequence.
            IAcfPouCollectionProvider pous = resource as IAcfPouCollectionProvider;
            return pous == null ? Enumerable.Empty<IAcfPou>() : pous.Pous;
        }

        /// <summary>
        /// Get IAcfVariable according variable full name.
        /// variable: MAIN.std@MAIN--->Local variable.
        /// variable: std@MAIN      --->Local variable.
        /// variable: EDT@MAIN      --->Global variable.
        /// variable: MAIN.std      --->Local variable.
        /// variable: std           --->Local variable.
        /// </summary>
        /// <param name="variable">Variable name.</param>
        /// <param name="parent">Parent element name.</param>
        /// <returns>IAcfVariable object instance.</returns>
        public static IAcfVariable GetIAcfVariable(string variable, string parent = null)
        {
            // Each call resolves the resource afresh through GetResource, so results follow the
            // current first project.
            var acfResource = GetResource();
            if (acfResource == null || string.IsNullOrEmpty(variable))
            {
                Logger.Error("Failed to get IAcfVariable!");
                return null;
            }

            // For "std@MAIN" with no parent given, parent becomes "MAIN" and the searched name
            // becomes "std"; an explicit parent overrides the text after '@'.
            if (variable.Contains("@"))
            {
                if (string.IsNullOrEmpty(parent))
                {
                    // Ignore parameter, use string after @ char as parent name.
                    parent = variable.Substring(variable.IndexOf('@') + 1);
                }

                // remove string after @, add parent name to variable name --->std@MAIN will be std
                variable = variable.Remove(variable.IndexOf('@'));
            }
            else if (string.IsNullOrWhiteSpace(parent))
            {
                // Set Global Resource Name as Parent only when parent name is empty.
                parent = acfResource.Name;
            }

            // The resource name decides the scope: any other parent name is taken to be a POU and
            // searched locally.
            if (!string.Equals(parent, acfResource.Name, StringComparison.OrdinalIgnoreCase))
            {
                // Local variable.
                return GetLocalAcfVariable(acfResource, variable, parent);
            }

            // Global variable.
            return GetGlobalAcfVariable(acfResource, variable);
        }

        /// <summary>
        /// Walks up the hierarchy one parent node at a time until a selection's Project is a T;
        /// returns null for a null selection or once a node has no parent.
        /// </summary>
        private static object GetAcfElementFromHierarchy<T>(IAcfSelection acfSelection)
        {
            if (acfSelection != null)
            {
                if (acfSelection.Project is T)
                {
                    return acfSelection.Project;
                }

                if (acfSelection.Node != null && acfSelection.Node.Parent != null)
                {
                    return GetAcfElementFromHierarchy<T>(acfSelection.Node.Parent.Selection);
                }
            }

            return null;
        }

        public static IAcfProject GetCurrentSelectedProject()
        {
            // Items without a node are skipped, and the first item whose hierarchy leads to an
            // IAcfProject decides the result.
            foreach (var item in SelectionNodeListener.CurrentSelection.NewHierarchy)
            {
                if (item.Node == null) continue;
                
                var project = (IAcfProject)GetAcfElementFromHierarchy<IAcfProject>(item.Node.Selection);
                if (project != null)
                {
                    return project;
                }
            }
            return null;
        }

        /// <summary>
        /// Get AcfCamProject object of current selection.
        /// </summary>
        /// <returns></returns>
        public static IAcfCamProject GetSelectedCamProject()
        {
            // The solution checks act only as guards; the returned project comes from the current
            // selection, not from the solution's project list.
            IAcfSolution acfSolution = SolutionItemsUtil.GetAcfSolution();
            if (acfSolution == null ||
                string.IsNullOrEmpty(acfSolution.FullName))
            {
                return null;
            }

            if (acfSolution.Projects == null ||
                acfSolution.Projects.Count == 0)
            {
                return null;
            }

            AcfMultiSelection acfMultiSelection =
                SelectionNodeListener.CurrentSelection;
            if (acfMultiSelection == null)
            {
                return null;
            }

            // With several projects selected, only the key of the first SelectionByProject entry
            // is returned.
            if (acfMultiSelection.SelectionByProject != null &&
                acfMultiSelection.SelectionByProject.Count > 0)
            {
                return acfMultiSelection.SelectionByProject.First().Key;
            }
            else
            {
                return null;
            }
        }

        #region API to get running image info

        /// <summary>
        /// Helper method to get latest compiled image info.
        /// </summary>
        /// <returns>Latest compiled image info.</returns>
        public static IIsa5ResourceImageInfo GetCompiledImageInfo()
        {
            // The provider is read through the global service registry on each call; a missing
            // service or resource gives null.
            var compiledInfoProvider = Package.GetGlobalService(
                typeof(SIsa5CompiledImageInfoProvider)) as
                    IIsa5CompiledImageInfoProvider;
            var acfResource = GetResource();

            if (compiledInfoProvider != null && acfResource != null)
            {
                return compiledInfoProvider.GetLocalCompiledImageInfo(acfResource);
            }

            return null;
        }

        /// <summary>
        /// Helper method to get current running image info, and this API will always retrieve image info from the controller not from storage.
        /// </summary>
        /// <returns>Current image info.</returns>
        public static IIsa5ResourceImageInfo GetRunningImageInfo()
        {
            // Same pattern as GetCompiledImageInfo, but asks the running-image provider for the
            // controller's running image.
            var runtimeInfoProvider = Package.GetGlobalService(
                typeof(SIsa5RunningImageInfoProvider)) as
                    IIsa5RunningImageInfoProvider;
            var acfResource = GetResource();

            if (runtimeInfoProvider != null && acfResource != null)
            {
                return runtimeInfoProvider.
                    GetControllerRunningImageInfo(acfResource);
            }

            return null;
        }

        /// <summary>
        /// Helper method to get previous compiled project image info.
        /// </summary>
        /// <returns></returns>
        public static IIsa5ResourceImageInfo GetPreviousCompiledImageInfo()
        {
            // Uses the same compiled-image provider as GetCompiledImageInfo, asking for the
            // previous local build instead of the latest.
            var compiledInfoProvider = Package.GetGlobalService(
                typeof(SIsa5CompiledImageInfoProvider)) as
                    IIsa5CompiledImageInfoProvider;
            var acfResource = GetResource();

            if (compiledInfoProvider != null && acfResource != null)
            {
                return compiledInfoProvider.
                    GetPreviousLocalCompiledImageInfo(acfResource);
            }

            return null;
        }

        /// <summary>
        /// Helper method to get stored image info.
        /// </summary>
        /// <returns>Stored image info.</returns>
        public static IIsa5ResourceImageInfo GetStoredImageInfo()
        {
            // Asks the stored-image provider for the image stored on the controller for the
            // current resource.
            var storedInfoProvider = Package.GetGlobalService(
                typeof(SIsa5StoredImageInfoProvider)) as
                    IIsa5StoredImageInfoProvider;
            var acfResource = GetResource();

            if (storedInfoProvider != null && acfResource != null)
            {
                return storedInfoProvider.
                    GetControllerStoredImageInfo(acfResource);
            }

            return null;
        }

        #endregion API to get running image info

        #region API to Get Variable Marking Service

        /// <summary>
        /// Null when the solution service provider is unavailable or does not offer
        /// IRmdVariableMarking; the marking helpers below rely on this null to do nothing.
        /// </summary>
        public static IRmdVariableMarking GetRmdVariableMarkingService()
        {
            var serviceProvider = SolutionItemsUtil.GetServiceProvider();
            if (serviceProvider == null)
            {
                return null;
            }

            return serviceProvider.GetService(
                     typeof(IRmdVariableMarking)) as IRmdVariableMarking;
        }

        #endregion

        #region Hanlde mark/unmark variables

        /// <summary>
        /// Declared as an extension method; a null variable or missing marking service makes the
        /// call a silent no-op.
        /// </summary>
        public static void UnmarkVariable(this IAcfVariable acfVariable)
        {
            if (acfVariable == null)
            {
                return;
            }

            var markingService = GetRmdVariableMarkingService();
            if (markingService == null)
            {
                return;
            }

            markingService.UnmarkVariable(acfVariable);
        }

        /// <summary>
        /// Same guards as UnmarkVariable: nothing happens, and nothing is reported, when either the
        /// variable or the service is null.
        /// </summary>
        public static void MarkVariable(IAcfVariable acfVariable)
        {
            if (acfVariable == null)
            {
                return;
            }

            var markingService = GetRmdVariableMarkingService();
            if (markingService == null)
            {
                return;
            }

            markingService.MarkVariable(acfVariable);
        }

        public static bool IsUserDefinedVar(IAcfVariable acfVar)
        {
            // Anything that is not an Isa5VariableProxy, null included, throws
            // ArgumentNullException, so callers must pass proxy instances.
            var variableProxy = acfVar as Isa5VariableProxy;

            if (variableProxy == null)
            {
                throw new ArgumentNullException("null reference or bad type cast");
            }

            // Only the Internal kind returns true; every other kind returns false.
            if (variableProxy.Kind == AcfVariableKind.Internal)
            {
                return true;
            }

            return false;
        }

        public static void UnmarkVariable(IEnumerable<IAcfVariable> acfVarCollection)
        {
            if (acfVarCollection == null)
            {
                return;
            }

            // An IList is used as given; any other sequence is materialized once so it is not
            // enumerated twice.
            IList<IAcfVariable> acfVariables = acfVarCollection as IList<IAcfVariable>;
            if (acfVariables == null)
            {
                acfVariables = acfVarCollection.ToList();
            }

            if (!acfVariables.Any())
            {
                return;
            }

            foreach( var item in acfVariables)
            {
                // Each item goes through the single-variable overload, which looks up the marking
                // service again and skips null items.
                UnmarkVariable(item);
            }
        }

        public static void MarkVariable(IEnumerable<IAcfVariable> acfVarCollection)
        {
            if (acfVarCollection == null)
            {
                return;
            }

            IList<IAcfVariable> acfVariables = acfVarCollection as IList<IAcfVariable>;
            if (acfVariables == null)
            {
                acfVariables = acfVarCollection.ToList();
            }

            if (!acfVariables.Any())
            {
                return;
            }

            // Same flow as the collection UnmarkVariable: null or empty input returns early and
            // each item is marked on its own.
            foreach (var item in acfVariables)
            {
                MarkVariable(item);
            }
        }

        #endregion

        #region API to Handle Variable Name

        /// <summary>
        /// Builds a display name by recursing up through parent variables until a POU or other
        /// parent is reached; with ignoreSubElem set, the result is just the root variable's name.
        /// </summary>
        public static string GetVariableName(this IAcfVariable acfVar, bool ignoreSubElem = false)
        {
            if (acfVar == null)
            {
                throw new ArgumentNullException("AcfVar can't be null.");
            }

            var name = acfVar.Name;
            string parentName;

            if (acfVar.Parent is IAcfVariable)
            {
                var parent = (acfVar.Parent as IAcfVariable);
                // The recursion gives the full parent name first, and this variable's name is then
                // inserted before the '@' suffix so the POU part stays at the end.
                parentName = GetVariableName(parent, ignoreSubElem);
                if (!ignoreSubElem)
                {
                    // For a parent "s@MAIN" and child "A": a non-structure parent gets a dot,
                    // giving "s.A@MAIN"; a structure parent gets none, giving "sA@MAIN".
                    if (parent.DataType.StandardDataType !=
                        AcfStandardDataType.Structure)
                    {
                        parentName = parentName.Insert(
                        parentName.IndexOf('@') >= 0 ?
                        parentName.IndexOf('@') : parentName.Length, ".");
                    }

                    // Without '@' (a global parent), the name is appended at the end: parent "g"
                    // and child "A" give "g.A" for a non-structure parent.
                    parentName = parentName.Insert(
                        parentName.IndexOf('@') >= 0 ?
                        parentName.IndexOf('@') : parentName.Length, name);
                }
            }
            else if (acfVar.Parent is IAcfPou)
            {
                // A variable directly in a POU gets the "name@POU" form that GetIAcfVariable
                // parses back.
                parentName = name + "@" + (acfVar.Parent as IAcfPou).Name;
            }
            else
            {
                // Any other parent, such as the resource, leaves the plain name, which
                // GetIAcfVariable treats as global.
                parentName = name;
            }

            return parentName;
        }

        public static string GetVariableRootName(string acfVarName)
        {
            if (string.IsNullOrWhiteSpace(acfVarName))
            {
                throw new ArgumentException("acfVarName is null or empty");
            }

            // The root ends at the first '.' or '[', whichever comes first.
            char[] c = { '.', '[' };
            var firstSplit = acfVarName.IndexOfAny(c);
            if (firstSplit < 0)
            {
                // A name with neither separator, such as "x@MAIN", is returned unchanged.
                return acfVarName;
            }

            var result = acfVarName.Substring(0, firstSplit);

            var index = acfVarName.IndexOf('@');
            if (index < 0)
            {
                return result;
            }

            // The '@' suffix is kept: "arr[1].x@MAIN" gives "arr" plus "@MAIN", that is
            // "arr@MAIN".
            result += acfVarName.Substring(index);
            return result;
        }

        public static bool IsMarkedVariable(this IAcfVariable acfVar)
        {
            if (acfVar == null)
            {
                throw new ArgumentException("acfVar is null or failed to cast to IAcfAttributes type");
            }

            // Unlike MarkVariable and UnmarkVariable, this query throws when the service is
            // missing instead of returning quietly.
            var  markSvc = GetRmdVariableMarkingService();
            if (markSvc == null)
            {
                throw new ApplicationException("Failed to get IRmdVariableMarkingService");
            }

            return markSvc.IsMarkedVariable(acfVar);
        }

        #endregion

        /// <summary>
        /// An iterator: GetResource runs only when enumeration starts, not when this method is
        /// called.
        /// </summary>
        public static IEnumerable<IAcfVariable> GetLocalVariableInCurrentProject()
        {
            var resource = GetResource();
            if (resource != null)
            {
                var pouProvider = resource as IAcfPouCollectionProvider;
                if (pouProvider != null && pouProvider.Pous.Any())
                {
                    foreach (var pou in pouProvider.Pous)
                    {
                        var varProvider = pou as IAcfVariableCollectionProvider;
                        // POUs without a variable provider or with no variables are skipped, and
                        // variables are yielded POU by POU in collection order.
                        if (varProvider == null || !varProvider.Variables.Any())
                            continue;

                        foreach (var acfVariable in varProvider.Variables)
                        {
                            yield return acfVariable;
                        }
                    }
                }
            }
        }

        public static bool IsImageInfoMatch(IIsa5ResourceImageInfo left, IIsa5ResourceImageInfo right)
        {
            // A null on either side, including both sides null, counts as a mismatch.
            if (left == null || right == null)
            {
                return false;
            }

            // All three of Crc, Date and Version must compare equal; the first difference returns
            // false.
            var leftValue = left.Crc;
            if (leftValue.CompareTo(right.Crc) != 0)
            {
                return false;
            }

            if (left.Date.CompareTo(right.Date) != 0)
            {
                return false;
            }

            if (left.Version.CompareTo(right.Version) != 0)
            {
                return false;
            }

            return true;
        }
    }
}
