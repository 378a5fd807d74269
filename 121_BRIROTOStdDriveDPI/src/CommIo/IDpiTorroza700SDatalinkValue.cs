using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    /// <summary>
    /// This interface defines general functionality for datalinks on 700S devices. The non-700S
    /// version of this object is not defined.
    /// </summary>
    public interface IDpiTorroza700SDatalinkValue : IDpiTorrozaDatalinkValue
    {
        #region Methods

        /// <summary>
        /// When passed a value for 'intType', only legal values of that type are returned. When
        /// true, only DINT parameter destinations are allowed. When false, only REAL parameter
        /// destinations are returned. When null, valid items of both Integer and Real types are 
        /// returned.
        /// </summary>
        List<DatalinkValueInfo> GetLegalValues(bool? intType);
        #endregion

        #region Properties

        /// <summary>
        /// Read-only property which reflects the Integer parameter number corresponding to this
        /// datalink item. Returns null if word reference indicates no such parameter exists.
        /// </summary>
        IDpiParameterInstance ParameterInt { get; }

        /// <summary>
        /// Read-only property which reflects the Real parameter number corresponding to this
        /// datalink item. Returns null if word reference indicates no such parameter exists.
        /// </summary>
        IDpiParameterInstance ParameterReal { get; }


        #endregion
    }
}
