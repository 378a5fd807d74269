/*
 * Holds the floating-point form of a port's reference and feedback data: significant-digit and
 * decimal counts, preload and limit values, and unit strings. All values are stored exactly as
 * passed, with no zero replacement or range check. Equals compares all eleven fields, and
 * GetHashCode hands the same eleven to the imported hash helper, so equal objects give that helper
 * identical inputs.
 */
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.PeripheralPorts
{
    public class SIReferenceAndFeedbackInformation
    {
        /// <summary>
        /// Arguments are positional: the four byte counts first, then the five float values, then
        /// the two unit strings. Since the five floats share one type, passing maximum and minimum
        /// in swapped order still compiles and is stored as given.
        /// </summary>
        public SIReferenceAndFeedbackInformation(byte referenceSignificantDigits,
                                                 byte referenceMaxDecimals,
                                                 byte feedbackSignificantDigits,
                                                 byte feedbackMaxDecimals,
                                                 float referencePreloadValue,
                                                 float referenceMaximumValue,
                                                 float referenceMinimumValue,
                                                 float feedbackMaximumValue,
                                                 float feedbackMinimumValue,
                                                 string referenceUnits,
                                                 string feedbackUnits
                                                )
        {
            ReferenceSignificantDigits = referenceSignificantDigits;
            ReferenceMaxDecimals = referenceMaxDecimals;
            FeedbackSignificantDigits = feedbackSignificantDigits;
            FeedbackMaxDecimals = feedbackMaxDecimals;
            ReferencePreloadValue = referencePreloadValue;
            ReferenceMaximumValue = referenceMaximumValue;
            ReferenceMinimumValue = referenceMinimumValue;
            FeedbackMaximumValue = feedbackMaximumValue;
            FeedbackMinimumValue = feedbackMinimumValue;
            ReferenceUnits = referenceUnits;
            FeedbackUnits = feedbackUnits;
        }

        /// <summary>
        /// The counts are bytes, so each ranges 0 to 255. Nothing in this class applies them to the
        /// float values.
        /// </summary>
        public byte ReferenceSignificantDigits
        {
            get;
            private set;
        }

        public byte ReferenceMaxDecimals
        {
            get;
            private set;
        }

        public byte FeedbackSignificantDigits
        {
            get;
            private set;
        }

        public byte FeedbackMaxDecimals
        {
            get;
            private set;
        }

        /// <summary>
        /// The values are single-precision, about seven significant decimal digits. For example,
        /// 16777217 is stored as 16777216.
        /// </summary>
        public float ReferencePreloadValue
        {
            get;
            private set;
        }

        public float ReferenceMaximumValue
        {
            get;
            private set;
        }

        public float ReferenceMinimumValue
        {
            get;
            private set;
        }

        public float FeedbackMaximumValue
        {
            get;
            private set;
        }

        public float FeedbackMinimumValue
        {
            get;
            private set;
        }

        public string ReferenceUnits
        {
            get;
            private set;
        }

        public string FeedbackUnits
        {
            get;
            private set;
        }

        /// <summary>
        /// The arguments follow the same field order as Equals and the constructor. If a field is
        /// added, it has to go here and in Equals too, or equal objects could hash differently.
        /// </summary>
        public override int GetHashCode()
        {
            return IntHashAlgorithm.GetHashCode(
                ReferenceSignificantDigits,
                ReferenceMaxDecimals,
                FeedbackSignificantDigits,
                FeedbackMaxDecimals,
                ReferencePreloadValue,
                ReferenceMaximumValue,
                ReferenceMinimumValue,
                FeedbackMaximumValue,
                FeedbackMinimumValue,
                ReferenceUnits,
                FeedbackUnits
            );
        }

        public override bool Equals(object obj)
        {
            // The as-cast turns null or an unrelated type into null, and Equals then returns
            // false.
            SIReferenceAndFeedbackInformation that = obj as SIReferenceAndFeedbackInformation;

            if (object.ReferenceEquals(that, null))
            {
                return false;
            }

            // Checks stop at the first differing field. Floats are compared exactly with no
            // tolerance, so values that should match but were computed by different routes can
            // compare unequal. Units use ordinal, case-sensitive string ==, and two null units
            // count as equal.
            return ReferenceSignificantDigits == that.ReferenceSignificantDigits &&
                   ReferenceMaxDecimals == that.ReferenceMaxDecimals &&
                   FeedbackSignificantDigits == that.FeedbackSignificantDigits &&
                   FeedbackMaxDecimals == that.FeedbackMaxDecimals &&
                   ReferencePreloadValue == that.ReferencePreloadValue &&
                   ReferenceMaximumValue == that.ReferenceMaximumValue &&
                   ReferenceMinimumValue == that.ReferenceMinimumValue &&
                   FeedbackMaximumValue == that.FeedbackMaximumValue &&
                   FeedbackMinimumValue == that.FeedbackMinimumValue &&
                   ReferenceUnits == that.ReferenceUnits &&
                   FeedbackUnits == that.FeedbackUnits;
        }
    }
}
