/*
 * Supplies the shared POU search that build tasks use to find programs depending on an explicit
 * function block. IsExplicitUDFBConfig takes the POUs of the current resource and splits programs
 * from function blocks. It picks the blocks named in ExplicitUDFBName, adds, recursively, the
 * blocks that declare variables of those types, and then collects the names of programs declaring
 * a variable of any found block's type. Matching compares upper-cased names, so a derived class
 * must fill ExplicitUDFBName with upper-case names before calling it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using ZalveLia.Acf.Control;
using SELDALOR.CCWShellUtilities;
using ZalveLia.ZalveLia5.Control;
using ZalveLia.ZalveLia5.Control.Iec61131;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using SELDALOR.Micro800.Motion;
using ZalveLia.Acf;

namespace TorvaZa.ConnectedComponentsWorkbench.BuildTask
{
    public abstract class Micro800BuildTask : ICCWBuildTask
    {
        /// <summary>
        /// Set by a derived constructor, as MotionBuildTask does, and read back there through a
        /// typed cast.
        /// </summary>
        protected CIPObject cipObject;

        /// <summary>
        /// Holds the upper-case names of the explicit blocks; GetExplicitUDFB calls Contains on it,
        /// so it must be assigned before IsExplicitUDFBConfig runs.
        /// </summary>
        protected List<String> ExplicitUDFBName;

        /// <summary>
        /// Handles an event whose sender is the build error itself; any other sender is ignored.
        /// </summary>
        protected void NavigateError(object sender, EventArgs e)
        {

            CCWBuildError buildError = sender as CCWBuildError;
            if (buildError != null)
            {
                BuildTaskHelper.NavigateError(buildError);
            }
        }

        /// <summary>
        /// The base result is null, not an empty list, so a task that does not override this
        /// returns null.
        /// </summary>
        public virtual List<CCWBuildError> Execute()
        {
            return null;
        }



        /// <summary>
        /// Verify Explicit UDFB is used
        /// </summary>
        /// <returns>true if UDFB is used</returns>
        public Boolean IsExplicitUDFBConfig(List<String> progName)
        {
            // Null when the shell's resource is not an Isa5Resource; GetProgramList then returns
            // null, and the method stops before GetExplicitUDFBList, which would throw on a null
            // list.
            List<IAcfPou> currentPouList = GetCurrentPouList();
            List<IAcfPou> programList = GetProgramList(currentPouList);

            if (programList == null || !programList.Any())
            {
                return false;
            }

            List<IAcfPou> explicitUDFBList = GetExplicitUDFBList(currentPouList);

            // Null when the resource has no function blocks at all; empty when none is named in
            // ExplicitUDFBName and none declares a variable of those types.
            if (explicitUDFBList == null || !explicitUDFBList.Any())
            {
                return false;
            }
           
            foreach (IAcfPou explicitUDFB in explicitUDFBList)
            {
                // Each found block, whether named directly or related, is looked up by its
                // upper-cased name among the data types of the program variables.
                List<IAcfPou> explicitProgram = GetExplicitRelatedProgram(programList, explicitUDFB.Name.ToUpper());
                if (explicitProgram != null && explicitProgram.Any())
                {
                    List<String> programName = GetProgramName(explicitProgram);
                    if (programName != null && programName.Any())
                    {
                        progName.AddRange(programName);
                    }
                }
            }

            // Returns whether progName holds anything, which includes entries the caller put there
            // before the call.
            return progName.Any();
        }

        public virtual List<IAcfPou> GetCurrentPouList()
        {
            Isa5Resource isa5Resource = CCWShellUtilities.Instance.GetResource() as Isa5Resource;
            if (isa5Resource != null)
            {
                return isa5Resource.Pous.ToList();
            }

            return null;
        }

        protected List<String> GetProgramName( List<IAcfPou> programList)
        {
            // Returns null rather than an empty list for null or empty input; callers check for
            // both.
            if (programList == null || !programList.Any())
            {
                return null;
            }
            return programList.Select(program => program.Name).ToList();
        }

        private  List<ZalveLia.Acf.Control.IAcfPou> GetProgramList(List<ZalveLia.Acf.Control.IAcfPou> pouList)
        {
            if (pouList != null)
            {
                // A null input gives null, which IsExplicitUDFBConfig treats as having no
                // programs.
                return pouList.Where(item => item.Kind == ZalveLia.Acf.Control.AcfPouKind.Program).ToList();
            }

            return null;
        }

        private  List<ZalveLia.Acf.Control.IAcfPou> GetExplicitUDFBList(List<ZalveLia.Acf.Control.IAcfPou> pouList)
        {
            List<ZalveLia.Acf.Control.IAcfPou> explicitUDFBList = new List<IAcfPou>();
            // Only function block POUs can be explicit or related blocks; pouList must not be null
            // here.
            var pouFBList = pouList.Where(acfPou => acfPou.Kind == AcfPouKind.FunctionBlock).ToList();
           
            List<IAcfPou> explicitUDFB = GetExplicitUDFB(pouFBList);

            // Null only when the POU list has no function blocks.
            if (explicitUDFB == null)
            {
                return null;
            }

            explicitUDFBList.AddRange(explicitUDFB);
            // Taking the explicit blocks out of the candidate list keeps them from being found
            // again as related blocks.
            foreach (var item in explicitUDFB)
            {
                pouFBList.Remove(item);
            }

            // The search starts from the explicit names, so it also finds blocks that use an
            // explicit type even when no POU of that name is in the list.
            List<IAcfPou> explictRelatedUDFBList = GetExplicitRelatedUDFB(pouFBList,ExplicitUDFBName);
            if (explictRelatedUDFBList != null && explictRelatedUDFBList.Any())
            {
                explicitUDFBList.AddRange(explictRelatedUDFBList);
            }

            return explicitUDFBList;
        }

        private List<ZalveLia.Acf.Control.IAcfPou> GetExplicitRelatedUDFB(List<IAcfPou> UDFBList,List<String> UDFBName)
        {
            List<IAcfPou> relatedPouList = new List<IAcfPou>();
            // A block is added once for each variable of a listed type, so it can appear more than
            // once.
            relatedPouList.AddRange(GetPouPerSpecificName(UDFBList, UDFBName));

            if (!relatedPouList.Any())
            {
                return null;
            }
           
            // Removing the found blocks from UDFBList, the caller's own list, is what ends the
            // recursion, because each deeper call searches a smaller list. A second Remove of a
            // duplicate entry finds nothing and changes nothing.
            foreach (var item in relatedPouList)
           {
               UDFBList.Remove(item);
           }

            // The loop runs over a snapshot because results are appended to relatedPouList inside
            // it, and that would invalidate a live enumerator. Example: block A declares a
            // variable of type RA_DNET_EXPLICIT and block B declares one of type A; the first call
            // finds A, and the recursive call with "A" finds B, giving [A, B].
            foreach (var item in relatedPouList.ToList())
            {
                string name = item.Name.ToUpper();
                // The found block's own name is upper-cased, as it is compared against
                // upper-cased data type names.
                List<string> udfbNameString = new List<string> { name };

                // Null when no remaining block declares a variable of this block's type.
                var relatedList = GetExplicitRelatedUDFB(UDFBList, udfbNameString);
                if (relatedList != null)
                {
                    relatedPouList.AddRange(relatedList);
                }
            }
 
            return relatedPouList;
        }


        private List<ZalveLia.Acf.Control.IAcfPou> GetExplicitUDFB(List<IAcfPou> UDFBList)
        {
            // An empty input also gives null, which GetExplicitUDFBList passes on as its own null
            // result.
            if (UDFBList == null || !UDFBList.Any())
            {
                return null;
            }

            // Only the POU name is upper-cased here, so the entries in ExplicitUDFBName must
            // already be upper case.
            var explicitList = UDFBList.Where(item => ExplicitUDFBName.Contains(item.Name.ToUpper()));
            return explicitList.ToList();
        }


        private List<ZalveLia.Acf.Control.IAcfPou> GetPouPerSpecificName(List<ZalveLia.Acf.Control.IAcfPou> PouList,List<string> specificUDFBName)
        {
            List<IAcfPou> resultList = new List<IAcfPou>();
            // A POU is added once for every matching variable, not once per POU, and any
            // collection that is not an Isa5VariableCollection is skipped.
            foreach (IAcfPou acfPou in PouList)
            {
                IEnumerable<IAcfCollection> pouCollections = acfPou.GetCollections();
                if (pouCollections != null)
                {
                    foreach (IAcfCollection collection in pouCollections)
                    {
                        // Variable Collection
                        Isa5VariableCollection varCollection = collection as Isa5VariableCollection;
                        if (varCollection != null)
                        {
                            // Data type names are upper-cased before the comparison, so the match
                            // ignores case as long as specificUDFBName holds upper-case names.
                            resultList.AddRange( varCollection.Where(item => specificUDFBName.Contains(item.DataType.Name.ToUpper())).Select(item => acfPou));
                        }
                    }
                }
 
            }
            return resultList;
        }

        private List<ZalveLia.Acf.Control.IAcfPou> GetExplicitRelatedProgram(List<ZalveLia.Acf.Control.IAcfPou> ProgramList, String UDFBName)
        {
            List<IAcfPou> relatedPouList = new List<IAcfPou>();
            // Reuses the variable type search with the single block name, which the caller has
            // already upper-cased.
            relatedPouList.AddRange(GetPouPerSpecificName(ProgramList, new List<string> { UDFBName }));

            // Returns null instead of an empty list when no program uses the block;
            // IsExplicitUDFBConfig checks for both.
            if (!relatedPouList.Any())
            {
                return null;
            }
          
            return relatedPouList;
        }
    }
}
