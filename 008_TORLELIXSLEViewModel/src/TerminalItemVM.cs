/*
 * Describes one selectable I/O terminal, identified by source, pin type and number, and supplies
 * the texts a terminal list shows for it. It counts how many connections use the terminal, and
 * changes to that count drive the Available flag. A terminal therefore becomes available again
 * only when its last assignment is released. CategoryName builds a localized group heading from
 * source and pin type, and DisplayText, also returned by ToString, builds a short prefixed label
 * such as EI_05.
 */
using System;

using TORLELIX.Logger;
using TORLELIX.Utility;

using TORLELIX.SLE.Interfaces;
using TORLELIX.ModelInterface.Common;
using TORLELIX.ModuleExtensionInterface;
using TORLELIX.SLE.Globalization;

namespace TORLELIX.SLE.ViewModel
{
    public class TerminalItemVM : VMBase
    {
        #region Private variables

        private bool available_;
        /// <summary>
        /// Connection count behind AssignedCount. It is protected so derived items can read it, but
        /// only the setter keeps Available in step with it.
        /// </summary>
        protected int assignedCount_;
        /// <summary>
        /// Short label prefixes used by DisplayText, one per source, with embedded terminals
        /// further split by pin type.
        /// </summary>
        private string prefixEmbeddedInput_ = "EI";
        private string prefixEmbeddedOutput_ = "EO";
        private string prefixMultPurpose_ = "MP";
        private string prefixModbus_ = "SP";
        private string prefixPlugin1_ = "P1";
        private string prefixPlugin2_ = "P2";

        #endregion

        #region Constructor

        /// <summary>
        /// The constructor of TerminalItemVM
        /// </summary>
        /// <param name="parent">The parent of TerminalItemVM</param>
        public TerminalItemVM(VMBase parent)
            : base(parent)
        {
            // Because available_ starts false, setting the count to 0 here marks a new item
            // available and raises one change notification.
            AssignedCount = 0;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets number.
        /// </summary>
        public byte Number { get; set; }

        /// <summary>
        /// Gets displayed string for Number.
        /// </summary>
        public string DisplayString
        {
            get
            {
                // Pads to at least two digits: 5 gives 05, 12 stays 12 and 123 gives 123.
                return string.Format("{0:D2}", Number);
            }
        }
        
        /// <summary>
        /// Gets/sets bool flag specifying whether or not an I/O is available to drawing a new connection line.
        /// </summary>
        public bool Available
        {
            get { return available_; }
            set
            {
                // Notifies bindings only when the value actually changes.
                if (available_ != value)
                {
                    available_ = value;
                    OnPropertyChanged("Available");
                }
            }
        }

        /// <summary>
        /// Gets/sets assigned count.
        /// </summary>
        public virtual int AssignedCount
        {
            get { return assignedCount_; }
            protected set
            {
                // A negative count, for example from a DecreaseAssignedCount call on a terminal
                // with no assignments, is logged and thrown, and the stored count is left
                // unchanged.
                if (value < 0)
                {
                    string msg = string.Format("The AssignedCount can't be less than 0. Source:{0}, Number:{1}", Source, Number);
                    Logger.Error(msg);
                    throw new Exception(msg);
                }

                assignedCount_ = value;
                // Available simply mirrors whether the count is zero: 0 makes the terminal
                // available, and 1 or more makes it unavailable.
                if (assignedCount_ == 0)
                {
                    Available = true;
                }
                else
                {
                    Available = false;
                }
            }
        }

        /// <summary>
        /// Gets/sets IO source.
        /// </summary>
        public IOSource Source { get; set; }

        /// <summary>
        /// Gets/sets IO pin type.
        /// </summary>
        public IOPinType Type { get; set; }

        /// <summary>
        /// Gets category name string to be displayed in the list view.
        /// </summary>
        public string CategoryName
        {
            get
            {
                // Multi-purpose terminals share one group heading whatever their source.
                if (Type == IOPinType.MultiPurpose)
                {
                    return SafetyLogicEditorVMRes.MultiPurposeIOGroupCaption;
                }

                string returnString = string.Empty;
                string pinTypeStr = string.Empty;
                // An unknown pin type leaves the type text empty, so the heading is formatted with
                // an empty type part.
                switch (Type)
                {
                    case IOPinType.Input:
                        pinTypeStr = SafetyLogicEditorVMRes.TerminalInputsGroupCaption;
                        break;
                    case IOPinType.Output:
                        pinTypeStr = SafetyLogicEditorVMRes.TerminalOutputsGroupCaption;
                        break;
                    default:
                        break;
                }

                switch (Source)
                {
                    case IOSource.Embedded:
                        returnString = string.Format(SafetyLogicEditorVMRes.EmbeddedIOGroupCaption, pinTypeStr);
                        break;
                    case IOSource.PlugIn1:
                        // Plug-in 1 headings show the catalog number of module 0, and plug-in 2
                        // headings show that of module 1.
                        returnString = string.Format(SafetyLogicEditorVMRes.PlugInIOGroupCaption, 1, pinTypeStr, BELMEMEXActivePluginConfig.GetModule(0).Identity.CatalogNumber);
                        break;
                    case IOSource.PlugIn2:
                        returnString = string.Format(SafetyLogicEditorVMRes.PlugInIOGroupCaption, 2, pinTypeStr, BELMEMEXActivePluginConfig.GetModule(1).Identity.CatalogNumber);
                        break;
                    case IOSource.Modbus:
                        IModule plugInModule = BELMEMEXActivePluginConfig.GetModule(0);
                        // The communications heading is used only when the Ethernet feature is
                        // supported and plug-in module 0 is an Ethernet module. Otherwise the
                        // Modbus heading is used.
                        if (FeatureMatrixHelper.IsEthernetFeatureSupported &&
                            plugInModule != null && plugInModule.IsEthernetModule())
                        {
                            returnString = string.Format(SafetyLogicEditorVMRes.CommunicationsGroupCaption, pinTypeStr);
                        }
                        else
                        {
                            returnString = string.Format(SafetyLogicEditorVMRes.ModbusGroupCaption, pinTypeStr);
                        }
                        break;
                    default:
                        break;
                }

                // A source not handled above returns an empty heading.
                return returnString;
            }
        }

        /// <summary>
        /// Gets terminal display name.
        /// </summary>
        public string DisplayText
        {
            get
            {
                string sourceString = string.Empty;
                switch (Source)                
                {
                    case IOSource.Embedded:
                        // Embedded terminals get a prefix for each pin type; an embedded terminal
                        // of any other type gets none.
                        if (Type == IOPinType.Input)
                        {
                            sourceString = prefixEmbeddedInput_;
                        }
                        else if (Type == IOPinType.MultiPurpose)
                        {
                            sourceString = prefixMultPurpose_;
                        }
                        else if (Type == IOPinType.Output)
                        {
                            sourceString = prefixEmbeddedOutput_;
                        }
                        break;
                    case IOSource.Modbus:
                        sourceString = prefixModbus_;
                        break;
                    case IOSource.PlugIn1:
                        sourceString = prefixPlugin1_;
                        break;
                    case IOSource.PlugIn2:
                        sourceString = prefixPlugin2_;
                        break;
                    default:
                        break;
                }

                // Without a prefix only the padded number is shown. Otherwise the prefix and
                // number are joined by an underscore, so plug-in 1 terminal 3 gives P1_03.
                if (string.IsNullOrWhiteSpace(sourceString))
                {
                    return DisplayString;
                }

                return string.Format("{0}_{1}", sourceString, DisplayString);
            }
        }
        
        #endregion

        #region Public methods

        /// <summary>
        /// Increase assigned count number.
        /// </summary>
        public void IncreaseAssignedCount()
        {
            // Goes through the AssignedCount setter, so Available is updated and a negative result
            // throws.
            AssignedCount += 1;
        }

        /// <summary>
        /// Decrease assigned count number.
        /// </summary>
        public void DecreaseAssignedCount()
        {
            // Decrementing from 0 makes the setter throw.
            AssignedCount -= 1;
        }

        /// <summary>
        /// Override base class ToString() method
        /// </summary>
        /// <returns>The display string</returns>
        public override string ToString()
        {
            // String conversions of the item give the same label as DisplayText.
            return DisplayText;
        }

        #endregion
    }
}
