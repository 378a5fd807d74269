using System;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using Xunit;

namespace DriveBase.Tests
{
    public class CommMessageTests
    {
        [Fact]
        public void DpiPathSegmentRoundTrips()
        {
            byte[] segment = DpiMessage.GetDpiPathSegment(PathSegmentType.Dpi, true, 2);
            // The segment is two bytes: type and last flag in the first, the address in the
            // second.
            Assert.Equal(new byte[] { 0x81, 0x02 }, segment);

            PathSegmentType type;
            bool last;
            byte address;
            Assert.True(DpiMessage.TryParseDpiPathSegment(DpiMessage.GetDpiPathSegment(PathSegmentType.Network, false, 7), out type, out last, out address));
            Assert.Equal(PathSegmentType.Network, type);
            Assert.False(last);
            Assert.Equal(7, address);
            // An unrecognised first byte fails the parse.
            Assert.False(DpiMessage.TryParseDpiPathSegment(new byte[] { 0x55, 0x01 }, out type, out last, out address));
        }

        [Fact]
        public void CipMessagePathAddressesIdentityAttribute()
        {
            var message = new CipMessage { ServiceNumber = 0x0E, IOI = CipMessage.CreateIoi(1, 1, 7, true) };
            // Each pair is a CIP logical segment with an 8-bit value: 0x20 class, 0x24 instance,
            // 0x30 attribute.
            Assert.Equal(new byte[] { 0x20, 0x01, 0x24, 0x01, 0x30, 0x07 }, message.IOI);
        }

        [Fact]
        public void CipErrorStatusGivesItsText()
        {
            // Without an attribute id the path addresses the instance only.
            var result = new CipResultInfo(CIPGeneralStatus.ServiceNotSupported, null, new CipMessage { ServiceNumber = 0x4C, IOI = CipMessage.CreateIoi(1, 1, true) });
            Assert.False(result.IsSuccess);
            Assert.Equal("CIP Error", result.ErrorMessage.Caption);
            Assert.StartsWith("Service not supported.", result.ErrorMessage.Message);
            Assert.Contains("Original message:", result.ErrorMessage.Message);
            Assert.Equal("ServiceNotSupported.htm", result.HelpTopic);

            var unknown = new CipResultInfo(0x7F, new byte[] { 0x01, 0x2A }, null);
            // A status with no text of its own is shown in lowercase hex, followed by the extended
            // status bytes in uppercase hex.
            Assert.Equal("The device returned the error status 0x7f. 0x01 0x2A", unknown.ErrorMessage.Message);
            Assert.True(new CipResultInfo(CIPGeneralStatus.Success, null, null).IsSuccess);
        }

        [Fact]
        public void DpiErrorGivesTextCausesAndSolutions()
        {
            var result = new DpiResultInfo((byte)DpiError.ObjectStateConflict, new DpiMessage { Path = new byte[] { 0x81, 0x00 }, ServiceType = DpiService.Read });
            Assert.False(result.IsSuccess);
            Assert.Equal("DPI Error", result.ErrorMessage.Caption);
            Assert.StartsWith("Object state conflict.", result.ErrorMessage.Message);
            Assert.Equal(3, result.ErrorMessage.Causes.Count);
            Assert.Equal(3, result.ErrorMessage.Solutions.Count);
            // A code with no entry of its own falls back to the unknown-error topic.
            Assert.Equal("UnknownError.htm", new DpiResultInfo(0x99).HelpTopic);
        }

        [Fact]
        public void ShortDpiReplyIsAnError()
        {
            var reply = new ResponseMessage<byte[]>(null, ResultInfo.GetSuccessResult(), new byte[] { 0x04, 0x00, 0x00 }, DateTime.UtcNow);
            int index = 0;
            // Three leading bytes come before the data, so a 3-byte reply holds none of the 2 data
            // bytes expected.
            var result = DpiMessage.InterpretBaseDpi(reply, 2, ref index);
            Assert.Equal(DpiError.ShorterThanExpected, ((DpiResultInfo)result).ErrorCode);

            reply = new ResponseMessage<byte[]>(null, ResultInfo.GetSuccessResult(), new byte[] { 0x04, 0x00, 0x00, 0x34, 0x12 }, DateTime.UtcNow);
            Assert.True(DpiMessage.InterpretBaseDpi(reply, 2, ref index).IsSuccess);
            // On success the index stops at 3, where the 2 data bytes begin, not after them.
            Assert.Equal(3, index);
        }

        [Fact]
        public void PcccStatusGivesItsText()
        {
            var result = new PcccResultInfo(0x10);
            Assert.Equal("Illegal command or format.", result.ErrorMessage.Message);
            Assert.Equal("STS10.htm", result.HelpTopic);
            // A status without its own text is given in hex with its extended status.
            Assert.Equal("PCCC error, status 0x33, extended status 0x00.", new PcccResultInfo(0x33).ErrorMessage.Message);
        }

        [Fact]
        public void StringNRoundTrips()
        {
            byte[] bytes = DpiMessage.StringNToBytes("Drive", 0);
            int index = 0;
            string text;
            Assert.True(DpiMessage.TryGetStringN(bytes, ref index, out text));
            Assert.Equal("Drive", text);
            Assert.Equal(bytes.Length, index);
        }

        [Fact]
        public void PcccExtendedStatusGivesItsText()
        {
            var result = new PcccResultInfo(0xF0, 0x01);
            Assert.Equal("A field has an illegal value.", result.ErrorMessage.Message);
            // The help topic joins the status and the extended status.
            Assert.Equal("STSF0EXTSTS01.htm", result.HelpTopic);
        }

        [Fact]
        public void WideStringNRoundTrips()
        {
            // A non-Latin character takes the 2-byte form; its length field counts characters.
            byte[] bytes = DpiMessage.StringNToBytes("\u03A9mega", 0);
            // Bytes 2-3 count characters: 5, although the text takes the 2-byte form.
            Assert.Equal(5, BitConverter.ToUInt16(bytes, 2));
            int index = 0;
            string text;
            Assert.True(DpiMessage.TryGetStringN(bytes, ref index, out text));
            Assert.Equal("\u03A9mega", text);
            Assert.Equal(bytes.Length, index);
        }
    }
}
