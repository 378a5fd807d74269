/*
 * Signed (short) and unsigned (ushort) scale fields. Each gets its current offline value by
 * passing itself to the owner's TraceOfflineScale_1 and stamping the result with the current UTC
 * time.
 */
using System;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.Parameters
{
    /// <summary>
    /// Short type for the signed offset field, which is read as a short.
    /// </summary>
    class DpiSScaleValue : DpiScaleValue<short>
    {
        public DpiSScaleValue(DpiParameterInstance owner)
            : base(owner)
        {

        }

        public override KindredData<short> TraceCurrentOfflineValue()
        {
            short value = m_owner.TraceOfflineScale_1(this);
            return GetFullData(value, DateTime.UtcNow);
        }
    }

    /// <summary>
    /// Ushort type for the unsigned base, multiplier and divisor fields.
    /// </summary>
    class DpiUScaleValue : DpiScaleValue<ushort>
    {
        public DpiUScaleValue(DpiParameterInstance owner)
            : base(owner)
        {

        }

        public override KindredData<ushort> TraceCurrentOfflineValue()
        {
            ushort value = m_owner.TraceOfflineScale_1(this);
            return GetFullData(value, DateTime.UtcNow);
        }
    }
}
