/*
 * Describes one DPI diagnostic item: its value, name, units, limits and default, plus the
 * multiplier, divisor, base and offset stored with it. The abstract base compares and hashes over
 * all twelve of its properties and requires the same runtime type. The online subclass adds three
 * link numbers to both comparison and hashing, and exposes a shared default instance.
 */
namespace BRIROTO.StdDrive.DPI.Diagnostics
{
    using System;
    using ElnoVan;

    [Serializable]
    public abstract class DpiDiagnosticFullData
    {
        public DpiDiagnosticDescriptor DpiDiagnosticDescriptor { get; set; }

        public DpiDiagnosticExtendedDescriptor DpiDiagnosticExtendedDescriptor { get; set; }

        public uint DiagnosticValue { get; set; }

        public string DiagnosticName { get; set; }

        public string Units { get; set; }

        public uint Minimum { get; set; }

        public uint Maximum { get; set; }

        public uint Default { get; set; }

        public ushort Multiplier { get; set; }

        public ushort Divisor { get; set; }

        public ushort Base { get; set; }

        public short Offset { get; set; }

        protected DpiDiagnosticFullData() { }

        /// <summary>
        /// Uses the same twelve properties as Equals, so equal objects get equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return IntHashAlgorithm.GetHashCode(new object[]
            {
                this.DpiDiagnosticDescriptor,
                this.DpiDiagnosticExtendedDescriptor,
                this.DiagnosticValue,
                this.DiagnosticName,
                this.Units,
                this.Minimum,
                this.Maximum,
                this.Default,
                this.Multiplier,
                this.Divisor,
                this.Base,
                this.Offset
            });
        }

        public override bool Equals(object obj)
        {
            DpiDiagnosticFullData dfdObj = obj as DpiDiagnosticFullData;
            // The GetType check keeps objects of different subclasses unequal even when every
            // shared property matches.
            return (ReferenceEquals(this, dfdObj)
                || (dfdObj != null
                    && GetType() == dfdObj.GetType()
                    && DpiDiagnosticDescriptor == dfdObj.DpiDiagnosticDescriptor
                    && DpiDiagnosticExtendedDescriptor == dfdObj.DpiDiagnosticExtendedDescriptor
                    && DiagnosticValue == dfdObj.DiagnosticValue
                    && DiagnosticName == dfdObj.DiagnosticName
                    && Units == dfdObj.Units
                    && Minimum == dfdObj.Minimum
                    && Maximum == dfdObj.Maximum
                    && Default == dfdObj.Default
                    && Multiplier == dfdObj.Multiplier
                    && Divisor == dfdObj.Divisor
                    && Base == dfdObj.Base
                    && Offset == dfdObj.Offset));
        }
    }

    [Serializable]
    public class DpiDiagnosticOnlineFull : DpiDiagnosticFullData
    {
        /// <summary>
        /// One instance is created for the type, and DefaultValue returns that same instance each
        /// time. Its setters stay public, so a change made through any caller is seen by all
        /// others. Multiplier, Divisor and Base are 1, the descriptor is NotAvailable, the extended
        /// descriptor is None, the strings are empty and all other numbers are 0.
        /// </summary>
        private static DpiDiagnosticOnlineFull m_defaultValue
            = new DpiDiagnosticOnlineFull()
            {
                DpiDiagnosticDescriptor = DpiDiagnosticDescriptor.NotAvailable,
                DpiLink = 0,
                NextDiagnostic = 0,
                Base = 1,
                Default = 0,
                Divisor = 1,
                Maximum = 0,
                Minimum = 0,
                Multiplier = 1,
                Offset = 0,
                Units = String.Empty,
                DiagnosticName = String.Empty,
                DiagnosticValue = 0,
                PreviousDiagnostic = 0,
                DpiDiagnosticExtendedDescriptor = DpiDiagnosticExtendedDescriptor.None
            };

        public static DpiDiagnosticOnlineFull DefaultValue { get { return m_defaultValue; } }

        public UInt16 NextDiagnostic { get; set; }

        public UInt16 PreviousDiagnostic { get; set; }

        public UInt16 DpiLink { get; set; }

        public DpiDiagnosticOnlineFull() { }

        /// <summary>
        /// Combines the base hash with the three link numbers, each widened from UInt16 to int.
        /// </summary>
        public override int GetHashCode()
        {
            return IntHashAlgorithm.GetHashCode(new int[]
            {
                base.GetHashCode(), NextDiagnostic, PreviousDiagnostic, DpiLink
            });
        }

        public override bool Equals(object obj)
        {
            DpiDiagnosticOnlineFull dfdObj = obj as DpiDiagnosticOnlineFull;
            return (ReferenceEquals(this, dfdObj)
                || (dfdObj != null
                    && base.Equals(obj)
                    && NextDiagnostic == dfdObj.NextDiagnostic
                    && PreviousDiagnostic == dfdObj.PreviousDiagnostic
                    && DpiLink == dfdObj.DpiLink));
        }
    }
}
