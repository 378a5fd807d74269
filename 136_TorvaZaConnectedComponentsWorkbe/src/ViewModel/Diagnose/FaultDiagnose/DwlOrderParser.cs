using System;
using System.IO;
using ZalveLia.Acf.Control;
using SELDALOR.CCWShellUtilities;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.Diagnose.FaultDiagnose
{
    /// <summary>
    /// Control Macro 800 DwlOrder file format and parse the file.
    /// </summary>
    public class DwlOrderParser : IDwlOrderParser
    {
        private const string DwlOrderFileName = "DwlOrder.txt";

        private IProjectFileOperation projectFileOperator;

        private IProjectFileOperation ProjectFileOperator
        {
            // Created lazily on first use, so without an injected operator a default
            // ProjectFileOperation is used.
            get { return projectFileOperator ?? (projectFileOperator = new ProjectFileOperation()); }
        }
        
        /// <summary>
        /// Get the DwlOrder file.
        /// </summary>
        /// <returns>DwlOrder file path.</returns>
        private string GetDwlOrderFile()
        {
            return ProjectFileOperator.GetSpecificProjectFile(DwlOrderFileName);
        }
        
        /// <summary>
        /// Format pou name by given raw pou name.
        /// </summary>
        /// <param name="pouName">Raw pou name in DwlOrder file.</param>
        /// <returns>Formated pou name.</returns>
        private string FormatPouName(string pouName)
        {
            //To solve the pou name conflict, It uses '__' to identify the pou name created by program.
            if (!pouName.StartsWith("__"))
            {
                // Only names beginning with "__" are generated instance names; any other name is
                // already the user's program name and is returned as it is.
                return pouName;
            }

            // Keeps the text after the last "__". For example,
            // "__PortDAQCyclic(9)__PortDAQCyclic(0)" gives "PortDAQCyclic(0)".
            try
            {
                //each pou has two names :DeviceProgram(9) and __PortDAQCyclic(9)__PortDAQCyclic(0)
                //The first is user's program name and the second is the real pou(program) instance name in project.
                //To translate the second name to the first name, PouName : __PouName__OriProName
                return pouName.Substring(pouName.LastIndexOf("__", StringComparison.OrdinalIgnoreCase) + 2);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Get pou raw name from pou number by accessing fault lot file.
        /// </summary>
        /// <param name="pouNumber">Pou number.</param>
        /// <returns>Pou raw name.</returns>
        public string GetPouName(uint pouNumber)
        {
            //The DwlOrder.txt store the mapping relation between pou number and pou raw name and also
            //has an order rules which is very important for find the instrcution of current fault.
            try
            {
                // The file is read again on every call, so changes between calls are picked up.
                string[] contents = File.ReadAllLines(GetDwlOrderFile());
                // Pou numbers are one based line indexes, so pou 1 is the first line. Pou 0 wraps
                // the uint index and, like a missing file or a number past the end, falls into the
                // catch and returns an empty string.
                return FormatPouName(contents[pouNumber - 1]);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Get formated pou name from pou number.
        /// </summary>
        public string GetFormatPouName(uint pouNumber)
        {
            // If the name cannot be resolved, an empty string is returned rather than null.
            IAcfPou pou = Micro800Utility.GetAcfPou(GetPouName(pouNumber));
            return pou != null ? pou.Name : string.Empty;
        }

        /// <summary>
        /// Get pou instance(from which the fault occurs) by pou number.
        /// </summary>
        public IAcfPou GetAcfPouInstance(uint pouNumber)
        {
            return Micro800Utility.GetAcfPou(GetPouName(pouNumber));
        }
    }
}
