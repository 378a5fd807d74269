/*
 * Exposes a controller's product identity, counts of its embedded resources, memory limits and its
 * input, output and power supply types as read-only properties, together with checks of its
 * controller family and of module compatibility. Initialize takes a catalog name and a user name,
 * and GetDefaultConfiguration returns a list of configuration objects.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
    using System.Collections.Generic;

    /// <summary>
    /// Provides details of the device              
    /// </summary>
    public interface IMicro800Controller
    {

        CIPProductID ProductID
        {
            get;
        }

        string CatalogID
        {
            get;
        }

        int BaseProductType
        {
            get;
        }

        int ProductCode
        {
            get;
        }

        int Series
        {
            get;
        }

        MajorMinorRevision FWOSRevision
        {
            get;
        }

        string ProductFamilyName
        {
            get;
        }

        int NumberOfEIICfgs
        {
            get;
        }

        int NumberOfEIIs
        {
            get;
        }

        int NumberOfEmbeddedInputs
        {
            get;
        }

        int NumberOfEmbeddedOutputs
        {
            get;
        }

        int NumberOfEmbeddedSerialPorts
        {
            get;
        }

        int NumberofEmbeddedEthernetPorts
        {
            get;
        }

        int NumberOfFilterGroups
        {
            get;
        }

        int NumberOfHSCs
        {
            get;
        }

        int NumberOfInterrupts
        {
            get;
        }

        int NumberOfLatchGroups
        {
            get;
        }

        int NumberOfNeos
        {
            get;
        }

        int NumberOfPTOs
        {
            get;
        }

        int NumberOfSTIs
        {
            get;
        }

        int NumberOfUPMs
        {
            get;
        }

        int MaxUserMemory
        {
            get;
        }

        int MaxUserDataMemory
        {
            get;
        }

        int MaxLCDVariable
        {
            get;
        }

        /// <summary>
        /// Input, output and power supply types are typed as their own enums rather than as int.
        /// </summary>
        ControllerInputType InputType
        {
            get;
        }

        ControllerOutputType OutputType
        {
            get;
        }

        ControllerPowerSupplyType PowerSupplyType
        {
            get;
        }

        List<ICIPConfigObject> GetDefaultConfiguration();

        /// <summary>
        /// There is one bool check for each named controller model, plus IsSimulator; nothing in
        /// the interface forces exactly one of them to return true.
        /// </summary>
        bool IsMicro810();
        bool IsMicro820();
        bool IsMicro830();
        bool IsMicro850();

        bool IsMicro870();

        /// <summary>The configuration is for the simulated controller.</summary>
        bool IsSimulator();
        /// <summary>
        /// The parameterless SupportUPM takes no module identity.
        /// </summary>
        bool SupportUPM();

        /// <summary>
        /// This overload takes a vendor ID, a physical ID and a revision as ushort, the same three
        /// numbers that IsValidForCurrentController takes.
        /// </summary>
        bool SupportUPM(ushort venderID, ushort physicalID, ushort revision);
        bool IsValidForCurrentController(ushort vendorID, ushort physicalID, ushort revision);

        /// <summary>
        /// UserName is the only property in this interface that has a setter.
        /// </summary>
        string UserName
        {
            get;
            set;
        }

        void Initialize(string catalogName, string userName);
    }
}
