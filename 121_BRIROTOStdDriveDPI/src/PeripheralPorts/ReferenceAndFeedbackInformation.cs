/*
 * Holds one port's reference and feedback scaling: descriptor flags, preload, maximum and minimum
 * limits, multiplier, divisor, base, offset and unit text. The constructor sets every field once
 * and replaces zero scaling factors with 1. ToString joins the fields with commas, numbers in
 * hexadecimal and units as text. Equals compares all seventeen fields, and GetHashCode XORs the
 * same seventeen, so two instances built from the same arguments compare equal and hash alike.
 * ToString and GetHashCode call methods on both unit strings, so they need non-null units; Equals
 * does not.
 */
using System.Text;

namespace BRIROTO.StdDrive.DPI.PeripheralPorts
{
    public class ReferenceAndFeedbackInformation
    {
        /// <summary>
        /// Arguments are stored in the order given, with no range checks. A minimum above its
        /// maximum, or a preload outside the limits, is kept as passed.
        /// </summary>
        public  ReferenceAndFeedbackInformation( ReferenceDescriptorFlags   referenceDescriptor, 
                                                 uint                       referencePreloadValue,
                                                 uint                       referenceMaximumValue,
                                                 uint                       referenceMinimumValue,
                                                 ushort                     referenceMultiplier,
                                                 ushort                     referenceDivisor,
                                                 ushort                     referenceBase,
                                                 short                      referenceOffset,
                                                 string                     referenceUnits,
                                                 FeedbackDescriptorFlags    feedbackDescriptor,
                                                 uint                       feedbackMaximumValue,
                                                 uint                       feedbackMinimumValue,
                                                 ushort                     feedbackMultiplier,
                                                 ushort                     feedbackDivisor,
                                                 ushort                     feedbackBase,
                                                 short                      feedbackOffset,
                                                 string                     feedbackUnits
                                                )
        {
            ReferenceDescriptor   = referenceDescriptor;
            ReferencePreloadValue = referencePreloadValue;
            ReferenceMaximumValue = referenceMaximumValue;
            ReferenceMinimumValue = referenceMinimumValue;
            ReferenceMultiplier   = referenceMultiplier;
            ReferenceDivisor      = referenceDivisor;
            ReferenceBase         = referenceBase;
            ReferenceOffset       = referenceOffset;
            ReferenceUnits        = referenceUnits;
            FeedbackDescriptor    = feedbackDescriptor;
            FeedbackMaximumValue  = feedbackMaximumValue;
            FeedbackMinimumValue  = feedbackMinimumValue;
            FeedbackMultiplier    = feedbackMultiplier;
            FeedbackDivisor       = feedbackDivisor;
            FeedbackBase          = feedbackBase;
            FeedbackOffset        = feedbackOffset;
            FeedbackUnits         = feedbackUnits;

            //avoid divide by zeros
            if (FeedbackBase == 0) { FeedbackBase = 1; }
            // A zero becomes 1 here, so it can't be told apart later. For example, multiplier 0
            // with divisor 0 reads back as 1 and 1. Equals also treats objects built with 0 and
            // with 1 as equal.
            if (FeedbackMultiplier == 0) { FeedbackMultiplier = 1; }
            if (FeedbackDivisor == 0) { FeedbackDivisor = 1; }
            if (ReferenceBase == 0) { ReferenceBase = 1; }
            if (ReferenceMultiplier == 0) { ReferenceMultiplier = 1; }
            if (ReferenceDivisor == 0) { ReferenceDivisor = 1; }
        }

        /// <summary>
        /// Every property has a private setter that only the constructor assigns, so values don't
        /// change after construction.
        /// </summary>
        public ReferenceDescriptorFlags ReferenceDescriptor
        {
            get;
            private set;
        }

        public uint ReferencePreloadValue
        {
            get;
            private set;
        }

        public uint ReferenceMaximumValue
        {
            get;
            private set;
        }

        public uint ReferenceMinimumValue
        {
            get;
            private set;
        }

        public ushort ReferenceMultiplier
        {
            get;
            private set;
        }

        public ushort ReferenceDivisor
        {
            get;
            private set;
        }

        public ushort ReferenceBase
        {
            get;
            private set;
        }

        /// <summary>
        /// The offsets are signed, unlike the limits. In ToString a negative value prints as 16-bit
        /// two's complement hex, e.g. -1 prints as FFFF.
        /// </summary>
        public short ReferenceOffset
        {
            get;
            private set;
        }

        public string ReferenceUnits
        {
            get;
            private set;
        }

        public FeedbackDescriptorFlags FeedbackDescriptor
        {
            get;
            private set;
        }

        public uint FeedbackMaximumValue
        {
            get;
            private set;
        }

        public uint FeedbackMinimumValue
        {
            get;
            private set;
        }

        public ushort FeedbackMultiplier
        {
            get;
            private set;
        }

        public ushort FeedbackDivisor
        {
            get;
            private set;
        }

        public ushort FeedbackBase
        {
            get;
            private set;
        }

        public short FeedbackOffset
        {
            get;
            private set;
        }

        public string FeedbackUnits
        {
            get;
            private set;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // An enum formatted with "X" prints in hex padded to the width of its underlying type.
            // The integer fields below print with no padding, e.g. 255 prints as FF.
            sb.Append(ReferenceDescriptor.ToString("X")   + ",");
            sb.Append(ReferencePreloadValue.ToString("X") + ",");
            sb.Append(ReferenceMaximumValue.ToString("X") + ",");
            sb.Append(ReferenceMinimumValue.ToString("X") + ",");
            sb.Append(ReferenceMultiplier.ToString("X")   + ",");
            sb.Append(ReferenceDivisor.ToString("X")      + ",");
            sb.Append(ReferenceBase.ToString("X")         + ",");
            sb.Append(ReferenceOffset.ToString("X")       + ",");
            // Units go in as plain text, not hex. A null unit string throws here, and a unit
            // containing a comma makes the output ambiguous to split.
            sb.Append(ReferenceUnits.ToString()           + ",");
            sb.Append(FeedbackDescriptor.ToString("X")    + ",");
            sb.Append(FeedbackMaximumValue.ToString("X")  + ",");
            sb.Append(FeedbackMinimumValue.ToString("X")  + ",");
            sb.Append(FeedbackMultiplier.ToString("X")    + ",");
            sb.Append(FeedbackDivisor.ToString("X")       + ",");
            sb.Append(FeedbackBase.ToString("X")          + ",");
            sb.Append(FeedbackOffset.ToString("X")        + ",");
            sb.Append(FeedbackUnits.ToString());
            
            return sb.ToString();
        }

        public override bool Equals(object obj)
        {
            // The as-cast gives null for null or an unrelated type, and both return false. An
            // instance of a derived class still passes and is compared field by field.
            ReferenceAndFeedbackInformation other = obj as ReferenceAndFeedbackInformation;
            if (object.ReferenceEquals(other, null))
            {
                return false;
            }
            // Units use string ==, which is ordinal and case-sensitive and treats two null strings
            // as equal. Every other field is compared exactly, including the values that were
            // raised from 0 to 1.
            if (ReferenceDescriptor != other.ReferenceDescriptor ||
                ReferencePreloadValue != other.ReferencePreloadValue ||
                ReferenceMaximumValue != other.ReferenceMaximumValue ||
                ReferenceMinimumValue != other.ReferenceMinimumValue ||
                ReferenceMultiplier != other.ReferenceMultiplier ||
                ReferenceDivisor != other.ReferenceDivisor ||
                ReferenceBase != other.ReferenceBase ||
                ReferenceOffset != other.ReferenceOffset ||
                ReferenceUnits != other.ReferenceUnits ||
                FeedbackDescriptor != other.FeedbackDescriptor ||
                FeedbackMaximumValue != other.FeedbackMaximumValue ||
                FeedbackMinimumValue != other.FeedbackMinimumValue ||
                FeedbackMultiplier != other.FeedbackMultiplier ||
                FeedbackDivisor != other.FeedbackDivisor ||
                FeedbackBase != other.FeedbackBase ||
                FeedbackOffset != other.FeedbackOffset ||
                FeedbackUnits != other.FeedbackUnits)
            {
                return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            // Mixing uint with the signed short offsets promotes the whole XOR to long, and the
            // final cast keeps only the low 32 bits. A negative offset is sign-extended before the
            // XOR. Because XOR ignores order, swapping equal-typed values (e.g. maximum 10 and
            // minimum 2 versus maximum 2 and minimum 10) gives the same hash. Equals still tells
            // them apart.
            return ((int)(
                        (uint)ReferenceDescriptor ^
                        ReferencePreloadValue ^
                        ReferenceMaximumValue ^
                        ReferenceMinimumValue ^
                        ReferenceMultiplier ^
                        ReferenceDivisor ^
                        ReferenceBase ^
                        ReferenceOffset ^
                        ReferenceUnits.GetHashCode() ^
                        (uint)FeedbackDescriptor ^
                        FeedbackMaximumValue ^
                        FeedbackMinimumValue ^
                        FeedbackMultiplier ^
                        FeedbackDivisor ^
                        FeedbackBase ^
                        FeedbackOffset ^
                        FeedbackUnits.GetHashCode()
                       )
                   );
        }
    }
}
