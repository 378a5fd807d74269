using System.Globalization;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.BasicParameters;
using Xunit;

namespace DriveModels.Tests
{
    // J121.2: a parameter value as the drive sends it, turned into its shown form and back.
    public class DpiParameterTests
    {
        // Int16 (type code 3), signed, one decimal place, as a descriptor read from the drive gives it.
        const DpiParameterDescriptor SignedInt16OneDecimal =
            DpiParameterDescriptor.DataTypeBit1 | DpiParameterDescriptor.DataTypeBit2 | DpiParameterDescriptor.SignType
            | DpiParameterDescriptor.DecimalPlaceBit0;

        [Fact]
        public void DriveBytesScaleToTheShownValueAndBack()
        {
            // -1234 as the drive's little-endian Int16
            var raw = DpiParameterData.Create(new byte[] { 0x2E, 0xFB }, 0, SignedInt16OneDecimal);
            Assert.Equal(DpiParameterType.Int16, raw.DataType);

            // base 1, mult 1, div 1, offset 0: only the decimal point moves
            var shown = raw.ScaleValue(1, 1, 1, 0, SignedInt16OneDecimal.GetDecimalPlaces());
            Assert.Equal("-123.4", shown.ToString(null, CultureInfo.InvariantCulture));

            DpiParameterData back;
            Assert.True(shown.TryUnscaleValue(1, 1, 1, 0, 1, out back).IsSuccess);
            Assert.Equal(new byte[] { 0x2E, 0xFB }, back.GetBytesToWrite());
        }

        [Fact]
        public void ScalingUsesOffsetBaseMultiplierAndDivisor()
        {
            var raw = DpiParameterData.Create(100u, SignedInt16OneDecimal & ~DpiParameterDescriptor.DecimalPlaceBit0);
            // (100 + 20) * 3 * 2 / 4 = 180
            Assert.Equal("180", raw.ScaleValue(3, 2, 4, 20, 0).ToString(null, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void AShownValuePastTheTypeRangeIsRefused()
        {
            var byteType = DpiParameterDescriptor.DataTypeBit2; // code 2: unsigned byte
            var shown = DpiParameterData.Create(200u, byteType).ScaleValue(1, 1, 1, 0, 0);
            DpiParameterData back;
            // 200 * 2 = 400 does not fit a byte
            ResultInfo result = shown.TryUnscaleValue(1, 1, 2, 0, 0, out back);
            Assert.False(result.IsSuccess);
        }

        [Fact]
        public void NetworkBitsWithTwoDecimalPlacesReadAsTheShownValue()
        {
            // A reference word of 1234 on a two-decimal Int16 reference is the shown value 12.34.
            var twoDecimals = DpiParameterDescriptor.DataTypeBit1 | DpiParameterDescriptor.DataTypeBit2
                | DpiParameterDescriptor.SignType | DpiParameterDescriptor.DecimalPlaceBit1;
            Assert.Equal(12.34m, DpiInteger.GetScaledValue(1234u, twoDecimals).Value);
        }
    }
}
