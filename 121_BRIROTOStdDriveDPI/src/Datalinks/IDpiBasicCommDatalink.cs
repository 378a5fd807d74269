/*
 * Declares the datalink interfaces. A basic datalink has an enabled flag, an id, and in and out
 * links with their ids and text. A module-level collection holds these links with their link
 * counts and a SetupDatalinks call. Host datalinks are keyed by character. Two specializations add
 * I/O config, actual and input/output parameters.
 */
using System;
using System.Collections.Generic;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using ElnoVan;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI.Datalinks
{
    #region PUBLIC INTERFACES

    public interface IDpiBasicCommDatalink
    {
        Boolean Enabled { get; }

        String DatalinkID { get; }

        String InID { get; }
        IDpiParameterInstance InLink { get; }
        String InText { get; }
        String OutID { get; }
        IDpiParameterInstance OutLink { get; }
        String OutText { get; }      
    }

    [System.Runtime.InteropServices.Guid("96BDF9E2-B158-41E0-8F23-DB68B23AE30C")]
    public interface IDpiBasicCommDatalinks : IDpiModuleData, IComparableModuleData
    {
        /// <summary>
        /// Datalinks are keyed by string. Configuration reports the configured and actual link
        /// counts as bytes.
        /// </summary>
        ReadOnlyDictionary<String, IDpiBasicCommDatalink> Datalinks { get; }
        IDpiBasicDatalinkConfig Configuration { get; }

        ResultInfo SetupDatalinks();
    }

    [System.Runtime.InteropServices.Guid("15D8E480-7B05-498F-A041-15DF7E41454B")]
    public interface IDpiHostDatalinks
    {
        /// <summary>
        /// Host links are keyed by char. Each IDpiDatalink carries its own Character along with two
        /// in and two out parameters.
        /// </summary>
        Dictionary<char, IDpiDatalink> DataLinks { get; }
        bool UseLink { get; }
        bool IsSIHost { get; }
    }

    public interface IDpiDatalink
    {
        IDpiParameterInstance In1 { get; }
        IDpiParameterInstance In2 { get; }
        IDpiParameterInstance Out1 { get; }
        IDpiParameterInstance Out2 { get; }
        char Character { get; }
    }
    
    public interface IDpiCommDatalinks : IDpiBasicCommDatalinks
    {
        IDpiParameterInstance DpiIOConfig { get; }
        IDpiParameterInstance DpiIOActual { get; }

        IDpiParameterInstance MSInput { get; }
        IDpiParameterInstance MSOutput { get; }
    }

    /// <summary>
    /// The Si form adds config and actual parameters for each direction, to and from the network.
    /// </summary>
    public interface IDpiSICommDatalinks : IDpiBasicCommDatalinks
    {
        IDpiParameterInstance DLsToNetConfig { get; }
        IDpiParameterInstance DLsToNetActual { get; }

        IDpiParameterInstance DLsFromNetConfig { get; }
        IDpiParameterInstance DLsFromNetActual { get; }
    }

    public interface IDpiBasicDatalinkConfig
    {
        Byte ConfiguredLinks { get; }
        Byte ActualLinks { get; }
    }

    #endregion // PUBLIC INTERFACES

}
