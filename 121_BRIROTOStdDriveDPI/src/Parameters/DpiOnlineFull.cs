/*
 * Online form of a parameter record, adding NextParameter, PreviousParameter and DpiLink to the
 * shared fields, with equality and hashing that cover both sets. It also offers a static default
 * record and a one-line text form showing the value, scaling and limits.
 */
namespace BRIROTO.StdDrive.DPI.Parameters
{
    using BRIROTO.StdDrive.DPI.BasicParameters;
    using ElnoVan;
    using System;

    [Serializable]
    public class DpiOnlineFull : DpiFullData
    {
        /// <summary>
        /// In the default record Base, Multiplier and Divisor start at 1, every other numeric field
        /// is 0, and both strings are empty.
        /// </summary>
        private static DpiOnlineFull m_defaultValue = new DpiOnlineFull {
            DpiLink = 0,
            NextParameter = 0,
            Base = 1,
            Default = 0,
            Divisor = 1,
            Maximum = 0,
            Minimum = 0,
            Multiplier = 1,
            Offset = 0,
            Units = string.Empty,
            ParameterName = string.Empty,
            ParameterValue = 0,
            PreviousParameter = 0
        };

        public override int GetHashCode()
        {
            return IntHashAlgorithm.GetHashCode(new int[] { base.GetHashCode(), this.NextParameter, this.PreviousParameter, this.DpiLink });
        }

        public override bool Equals(object obj)
        {
            DpiOnlineFull full = obj as DpiOnlineFull;
            if (object.ReferenceEquals(this, full))
            {
                return true;
            }
            return ((((full != null) && base.Equals(obj)) && ((this.NextParameter == full.NextParameter) && (this.PreviousParameter == full.PreviousParameter))) && (this.DpiLink == full.DpiLink));
        }

        public override string ToString()
        {
            // Example: value 100, base 1, multiplier 1, divisor 10, offset 0, minimum 0, maximum
            // 500 and default 50 print as "Online Full: 100:1*1/10+0; 0.500.50".
            return string.Format("Online Full: {0}:{1}*{2}/{3}+{4}; {5}.{6}.{7}", new object[] { this.ParameterValue, this.Base, this.Multiplier, this.Divisor, this.Offset, this.Minimum, this.Maximum, this.Default });
        }

        public static DpiOnlineFull DefaultValue
        {
            get
            {
                // The same instance is returned on every call, so a caller that sets its
                // properties changes it for all later callers.
                return m_defaultValue;
            }
        }

        public ushort NextParameter { get; set; }

        public ushort PreviousParameter { get; set; }

        public ushort DpiLink { get; set; }
    }
}
