using BRIROTO.BasicObjects;
using System.Collections.Generic;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.BasicParameters
{
    /// <summary>
    /// Internal view of a parameter item, visible only inside this assembly.
    /// </summary>
    internal interface IDpiBasicInternalParItem : IDpiBasicParameterItem
    {
        /// <summary>
        /// Validates against the internal version of the limits only.
        /// </summary>
        ValidateResponse<DpiParameterData> ValidateInternal(DpiParameterData value);

        /// <summary>
        /// Validates against the scaled version of the limits only.
        /// </summary>
        ValidateResponse<DpiParameterData> ValidateScaled(KindredData<DpiParameterData> scaledData, out KindredData<DpiParameterData> internalValue);

        /// <summary>
        /// Attempts to parse a string in the Scaled Domain into the Internal Domain
        /// </summary>
        ResultInfo TryParseInternal(string strValue, out KindredData<DpiParameterData> dataValue);

        /// <summary>
        /// Attempts to parse a string in the Scaled Domain into the Internal Domain
        /// </summary>
        ResultInfo TryParseScaled(string strValue, out KindredData<DpiParameterData> dataValue);

        /// <summary>
        /// The DPI owns this object
        /// </summary>
        DpiModuleData ModDataOwner { get; }

        /// <summary>
        /// The specific road to the Node
        /// </summary>
        IDpiBasicParameterTranslator OwnerTranslator { get; }

        /// <summary>
        /// Locking object used to lock the data maps
        /// </summary>
        object ItemLockObject { get; }

        /// <summary>
        /// Second lock beside ItemLockObject. Any code that takes both must take them in the same
        /// order everywhere, or two threads can deadlock.
        /// </summary>
        object ParamsLockObject { get; }

        /// <summary>
        /// Read-only value which indicates if this parameter item is a DPI configuration parameter.
        /// </summary>
        bool IsConfigParameter { get; }
        
        /// <summary>
        /// Returns the offline internal value with no device read.
        /// </summary>
        DpiParameterData InternalOfflineValueRead();

        /// <summary>
        /// Applies a finished read stamped with timestamp. readData is the caller's list for the
        /// change records.
        /// </summary>
        void UpdatePartsForValueRead(System.DateTime timestamp, List<DataChangingDatum> readData);

        /// <summary>
        /// The internal and the scaled value of the item as one pair.
        /// </summary>
        DpiBasicParameterValuePair BothValues { get; }
        
        /// <summary>
        /// Printed forms in each domain. The decimal overloads let callers keep exact decimal
        /// digits that double would round.
        /// </summary>
        string GetInternalPrintedValue(double value);
        string GetInternalPrintedValue(decimal value);
        string GetScaledPrintedValue(double value);
        string GetScaledPrintedValue(decimal value);
    }
}
