using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using System;

namespace BRIROTO.StdDrive.DPI.BasicParameters
{
    /// <summary>
    /// One parameter of a node, held in two domains: internal, which the translators use, and
    /// scaled, which HIM and Connect use.
    /// </summary>
    public interface IDpiBasicParameterItem
    {
        /// <summary>
        /// This object owns this object.
        /// </summary>
        IDpiBasicParameters Owner { get; }

        /// <summary>
        /// This object is a continuous polling mechanism used to 
        /// </summary>
        IDpiOnlineReadFull OnlineReadFull { get; }

        /// <summary>
        /// Parameter Descriptor indicating various attributes of the parameter.
        /// </summary>
        DpiParameterDescriptor Descriptor { get; }

        /// <summary>
        /// Extended parameter descriptor, which indicates additional attributes, chief among them
        /// is the extended data type and use of a link reference or absolute link.
        /// </summary>
        DpiParameterExtendedDescriptor ExtendedDescriptor { get; }

        #region Raw Data members

        /// <summary>
        /// Limits and default exist in both domains. Each is its own changing value that can be
        /// graphed and trended.
        /// </summary>
        IDpiBasicParameterOnOffInfo<DpiParameterData> MinimumInternalData { get; }
        IDpiBasicParameterOnOffInfo<DpiParameterData> MaximumInternalData { get; }
        IDpiBasicParameterOnOffInfo<DpiParameterData> DefaultInternalData { get; }

        IDpiBasicParameterOnOffInfo<DpiParameterData> MinimumScaledData { get; }
        IDpiBasicParameterOnOffInfo<DpiParameterData> MaximumScaledData { get; }
        IDpiBasicParameterOnOffInfo<DpiParameterData> DefaultScaledData { get; }

        /// <summary>
        /// Scaling factors that convert between the two domains. Offset is the only signed one.
        /// </summary>
        IDpiBasicParameterOnOffInfo<ushort> Multiplier { get; }
        IDpiBasicParameterOnOffInfo<ushort> Base { get; }
        IDpiBasicParameterOnOffInfo<ushort> Divisor { get; }
        IDpiBasicParameterOnOffInfo<short> Offset { get; }

        #endregion

        /// <summary>
        /// Name and Units are text values with their own change tracking.
        /// </summary>
        IDpiBasicParameterText Name { get; }

        IDpiBasicParameterText Units { get; }

        /// <summary>
        /// Parameter Number for this item
        /// </summary>
        ushort Number { get; }
        
        /// <summary>
        /// Takes the given Internal Data, converts it into the Scaled Domain
        /// </summary>
        ResultInfo TryConvertInternalToScaled(KindredData<DpiParameterData> internalData, bool isMinMax, out KindredData<DpiParameterData> scaledData);
        /// <summary>
        /// isMinMax picks which limit values validate the converted result. The ResultInfo tells
        /// whether the out value holds a valid conversion.
        /// </summary>
        ResultInfo TryConvertScaledToInternal(KindredData<DpiParameterData> scaledData, bool isMinMax, out KindredData<DpiParameterData> internalData);

       /// <summary>
        /// Represents the internal value of this parameter. Translators read and write through
        /// this method.
        /// </summary>
        IDpiBasicParameterValue InternalValue { get; }

        /// <summary>
        /// Represents the scaled (or tuned) value of this parameter. HIM and Connect read and write
        /// through this member.
        /// </summary>
        IDpiBasicParameterValue ScaledValue { get;}

        /// <summary>
        /// This is not good external code, but can have a use - for the OCX. Changes done to the data 
        /// within at the point of return doesn't change the data of the full data.
        /// 
        /// When calling the method, supply both internal and scaled data to the returned item.  
        /// </summary>
        /// <param name="internalValue">Uses the offline internal value</param>
        /// <param name="isMinMax"> Decides which of the limit values to use for validation of this item.</param>
        /// <param name="utcTime">Timestamp</param>
        /// <returns>Returns a KindredData item after updating with all of the individual information.</returns>
        KindredData<DpiParameterData> GetFullInternalData(DpiParameterData internalValue, bool isMinMax, DateTime utcTime);
       
        /// <summary>
        /// Takes the data of the scaled value and uses that instead.
        /// </summary>
        KindredData<DpiParameterData> GetFullScaledData(DpiParameterData scaledValue, bool isMinMax, DateTime utcTime);
    }
}
