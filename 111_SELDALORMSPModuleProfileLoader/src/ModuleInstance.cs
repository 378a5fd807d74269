/*
 * Holds the values parsed from one module instance element. The loader reads them to build the
 * channel, config data, help topic, image, limit and UDFB parts of a module. Every property has a
 * private setter, so values come only from the constructor.
 */
using System.Collections.Generic;
using SELDALOR.MSP.ModuleProfileLoader.Base;
using System.Drawing;

namespace SELDALOR.MSP.ModuleProfileLoader
{
    /// <summary>
    /// Object to hold all instance information about a module.
    /// </summary>
    public class ModuleInstance
    {
        #region Constructors

        /// <summary>
        /// The supprtedSlots argument is stored as SupportedSlots. List arguments are stored by
        /// reference, not copied.
        /// </summary>
        public ModuleInstance(ushort revision, bool isDefRev, ushort supprtedSlots, ushort maxNumInSlots,
            List<ushort> cipClass, string deviceImagePath, string iconImage, List<string> targetFamilies,
            List<string> targetExceptions, string uDFBLib, string helpTopic, ushort numOfUnusedInputs,
            ushort numOfUnusedOutputs, ushort numOfInputGrps, ushort numOfOutputGrps,
            ushort maxConfigDataLen, List<IChannel> channels, List<byte> defConfigData, 
            string deviceImageName, string deviceIconName)
        {
            this.Revision = revision;
            this.IsDefRev = isDefRev;
            this.SupportedSlots = supprtedSlots;
            this.MaxNumInSlots = maxNumInSlots;

            this.CipClass = cipClass;
            // Note that deviceImagePath and iconImage are not stored.
            this.DeviceImageName = deviceImageName;
            this.DeviceIconName = deviceIconName;
            this.TargetFamilies = targetFamilies;
            this.TargetExceptions = targetExceptions;
            this.UDFBLibrary = uDFBLib;

            this.HelpTopic = helpTopic;

            this.NumOfUnusedInputs = numOfUnusedInputs;
            this.NumOfUnusedOutputs = numOfUnusedOutputs;
            this.NumOfInputGrps = numOfInputGrps;
            this.NumOfOutputGrps = numOfOutputGrps;
            this.MaxConfigDataLen = maxConfigDataLen;

            this.Channels = channels;
            this.DefConfigData = defConfigData;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Becomes ModuleRevision in the module identity, so it can differ between instances of one
        /// module type.
        /// </summary>
        public ushort Revision { get; private set; }

        public bool IsDefRev { get; private set; }

        public ushort SupportedSlots { get; private set; }

        public ushort MaxNumInSlots { get; private set; }

        /// <summary>
        /// Copied into the config data part as CipClass.
        /// </summary>
        public List<ushort> CipClass { get; private set; }

        public Image DeviceImage { get; private set; }

        public Image IconImage { get; private set; }

        public List<string> TargetFamilies { get; private set; }

        public List<string> TargetExceptions { get; private set; }

        /// <summary>
        /// Unused input and output counts and group counts are cast to byte when the channel part
        /// is built.
        /// </summary>
        public ushort NumOfUnusedInputs { get; private set; }

        public ushort NumOfUnusedOutputs { get; private set; }

        public ushort NumOfInputGrps { get; private set; }

        public ushort NumOfOutputGrps { get; private set; }

        public ushort MaxConfigDataLen { get; private set; }

        public string UDFBLibrary { get; private set; }

        /// <summary>
        /// The XAML loader resolves this against the help topic IDs read from the profile root.
        /// </summary>
        public string HelpTopic { get; private set; }

        /// <summary>
        /// Searched by name for NumOfInputs, NumOfOutputs, NumOfStatus and NumOfControls; any name
        /// not present counts as zero.
        /// </summary>
        public List<IChannel> Channels { get; private set; }

        /// <summary>
        /// May be null; the loader then reports a config data count of 0 and a null list.
        /// </summary>
        public List<byte> DefConfigData { get; private set; }

        public string DeviceImageName { get; private set; }

        public string DeviceIconName { get; private set; }

        #endregion
    }
}
