using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using System;

namespace BRIROTO.StdDrive.DSI.DeviceLanguage
{

    /// <summary>
    /// Device language as a value that can be read, written, graphed as an integer and trended.
    /// </summary>
    public interface IDsiLanguageValue : IReadableValue<StdDrvLanguage>, IWritableValue<StdDrvLanguage>, IGraphableInteger, ITrendable
    {

        IDsiDeviceLanguageClass Owner
        {
            get;
        }

        IDsiParameterItem LanguageParameter
        {
            get;
        }

        /// <summary>
        /// Only these languages should be written through this value.
        /// </summary>
        IEnumerable<StdDrvLanguage> AvailableLanguages
        {
            get;
        }

        /// <summary>
        /// Wraps a language and its timestamp as full value data; 118 calls it without a timestamp.
        /// </summary>
        KindredData<StdDrvLanguage> GetFullData(StdDrvLanguage data, DateTime timeStamp = default(DateTime));

    }

}
