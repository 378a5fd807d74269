/*
 * Abstract serializable base that carries one drive parameter's full record: its descriptors,
 * current value, name, units, limits, default and the scaling fields Multiplier, Divisor, Base and
 * Offset. Derived online and offline forms add their own fields and chain to this class's Equals
 * and GetHashCode, so all twelve fields here take part in their equality too.
 */
namespace BRIROTO.StdDrive.DPI.Parameters
{
    using BRIROTO.StdDrive.DPI.BasicParameters;
    using ElnoVan;
    using System;

    [Serializable]
    public abstract class DpiFullData
    {
        protected DpiFullData()
        {
        }

        public override int GetHashCode()
        {
            // Feeds the same twelve fields that Equals compares to IntHashAlgorithm, so two
            // records that compare equal also give equal hashes.
            return IntHashAlgorithm.GetHashCode(new object[] { this.DpiDescriptor, this.DpiExtendedDescriptor, this.ParameterValue, this.ParameterName, this.Units, this.Minimum, this.Maximum, this.Default, this.Multiplier, this.Divisor, this.Base, this.Offset });
        }

        public override bool Equals(object obj)
        {
            DpiFullData data = obj as DpiFullData;
            if (object.ReferenceEquals(this, data))
            {
                return true;
            }
            // Records are equal only when their runtime types match exactly, so a DpiOnlineFull
            // never equals a DpiOfflineFull with the same field values; a null or non-DpiFullData
            // argument gives false.
            return (((((((((((((data != null) && (base.GetType() == data.GetType())) && (this.DpiDescriptor == data.DpiDescriptor)) && (this.DpiExtendedDescriptor == data.DpiExtendedDescriptor)) && (this.ParameterValue == data.ParameterValue)) && (this.ParameterName == data.ParameterName)) && (this.Units == data.Units)) && (this.Minimum == data.Minimum)) && (this.Maximum == data.Maximum)) && (this.Default == data.Default)) && (this.Multiplier == data.Multiplier)) && (this.Divisor == data.Divisor)) && (this.Base == data.Base)) && (this.Offset == data.Offset);
        }

        public DpiParameterDescriptor DpiDescriptor { get; set; }

        public DpiParameterExtendedDescriptor DpiExtendedDescriptor { get; set; }

        public uint ParameterValue { get; set; }

        public string ParameterName { get; set; }

        public string Units { get; set; }

        public uint Minimum { get; set; }

        public uint Maximum { get; set; }

        public uint Default { get; set; }

        public ushort Multiplier { get; set; }

        public ushort Divisor { get; set; }

        public ushort Base { get; set; }

        public short Offset { get; set; }
    }
}
