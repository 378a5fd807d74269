using ZalveLia.Acf.Control;
using ZalveLia.Acf.Control.Iec61131;
using ZalveLia.ZalveLia5;
using System;
using System.Linq;
using SELDALOR.CCWShellUtilities;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// Maps a fault offset to a source line using "&lt;pou name&gt;.otc" found anywhere under the
    /// project folder.
    /// </summary>
    public class OtcFileParser : IOtcFileParser
    {
        //otc file format: each line contain two value. The first is TIC; the second is stf number.
        private const int MaxCountValuePerLine = 2;

        /// <summary>
        /// Project file operator instance
        /// </summary>
        private IProjectFileOperation projectFileOperator;

        /// <summary>
        /// Project file operator instance
        /// </summary>
        private IProjectFileOperation ProjectFileOperator
        {
            get
            {
                // Created on first use only; there is no way to inject another instance.
                return projectFileOperator ?? (projectFileOperator = new ProjectFileOperation());
            }
        }

        /// <summary>
        /// Determines the correct STF line number that corresponds to the tic offset within a POU
        /// </summary>
        /// <param name="pouInstance">POU instance</param>
        /// <param name="ticOffset">Tic offset recovered from the fault log</param>
        /// <returns>STF line number</returns>
        public uint? GetStfLineNumber(ZalveLia.Acf.Control.IAcfPou pouInstance, uint ticOffset)
        {
            // The POU name selects the offset file, so a blank name means there is nothing to look
            // up.
            if (pouInstance == null || string.IsNullOrWhiteSpace(pouInstance.Name))
            {
                return null;
            }
            string otcFile = GetOtcFile(pouInstance.Name);
            bool isAcfProgram = pouInstance is IAcfProgram;
            Isa5Language pouLanguage = Micro800Utility.GetAcfPouLanguage(pouInstance);

            if (!string.IsNullOrWhiteSpace(otcFile))
            {
                return GetStfLineNumberOtcFile(otcFile, ticOffset, isAcfProgram, pouLanguage);
            }
            return null;
        }

        /// <summary>
        /// Lines must be "offset,line"; any line without exactly two comma-separated fields is
        /// skipped. Example: with lines "10,3" and "20,7", offset 20 gives 7 in every case.
        /// </summary>
        private uint? GetStfLineNumberOtcFile(string otcFileFullPath, uint ticOffset, bool isAcfProgram, Isa5Language pouLanguage)
        {
            uint preOffsetLineNumber = 0;
            try
            {
                string[] linesOfFile = System.IO.File.ReadAllLines(otcFileFullPath);
                foreach (var line in linesOfFile)
                {
                    string[] values = line.Split(',');
                    // A line with extra commas, such as a trailing comma, has three fields and is
                    // skipped too.
                    if (values.Count() != MaxCountValuePerLine)
                    {
                        continue;
                    }
                    uint currentOffset = Utility.UInt32Parse(values[0]);//TIC
                    uint currentLineNumber = Utility.UInt32Parse(values[1]);//stf line number
                    if (currentOffset == ticOffset)
                    {
                        return currentLineNumber;
                    }

                    // Ladder POUs and non-program POUs take the nearest preceding entry when there
                    // is no exact match: with "10,3" and "20,7", offset 15 gives 3. An offset
                    // below the first entry gives 0. Other POUs need an exact match.
                    if ((pouLanguage == Isa5Language.LadderLogic) || !isAcfProgram)
                    {
                        if (currentOffset > ticOffset)
                        {
                            //return the before one(opcode)
                            return preOffsetLineNumber;
                        }
                    }
                    // Remembered so the next line can fall back to it when it overshoots the
                    // offset.
                    preOffsetLineNumber = currentLineNumber;
                }
            }
            catch
            {
                // A missing, unreadable or unparsable file means no line number rather than an
                // exception.
                return null;
            }

            //The file is completed and the tic lies beyond the tics in its lines,
            //so the offset is located in the last line.
            if ((pouLanguage == Isa5Language.LadderLogic) || !isAcfProgram)
            {
                // For the fallback languages an offset past the last entry maps to the last line,
                // and an empty file gives 0.
                return preOffsetLineNumber;
            }
            return null;
        }

        private string GetOtcFile(string pouName)
        {
            // File name only; the search below covers every subfolder of the project.
            string otcFile = string.Format(@"{0}.otc", pouName);
            return ProjectFileOperator.GetSpecificProjectFile(otcFile);
        }
    }
}
