using System;
using BRIROTO.BasicObjects;
using Xunit;

namespace DriveBase.Tests
{
    public class BasicObjectsTests
    {
        [Fact]
        public void ExceptionResultReportsFailureWithText()
        {
            var result = new ExceptionResult(new InvalidOperationException("x"));
            Assert.False(result.IsSuccess);
            // Any exception gives the same fixed header and support line, whatever its message.
            Assert.Equal("Unexpected error", result.ErrorMessage.Header);
            Assert.Contains("Contact technical support: Technical support", result.ErrorMessage.Solutions);
            // Layout of WholeMessage: header, blank line, message, blank line, "Cause:", then each
            // cause as " - " plus its text. An empty solutions list adds no lines.
            Assert.Equal("Header" + Environment.NewLine + Environment.NewLine + "Message" + Environment.NewLine + Environment.NewLine + "Cause:" + Environment.NewLine + " - a cause", new ResultInfoErrorText("Header", "Message", new[] { "a cause" }, new string[0]).WholeMessage);
        }

        [Fact]
        public void ConnectionStatusResultSucceedsOnlyForAClose()
        {
            // A manual close succeeds with an empty text; any other status, such as a timeout,
            // fails and shows its text as the message.
            Assert.True(new ConnectionStatusResult(ConnectionStatus.ClosedManually, string.Empty).IsSuccess);
            Assert.False(new ConnectionStatusResult(ConnectionStatus.TimedOut, "late").IsSuccess);
            Assert.Equal("late", new ConnectionStatusResult(ConnectionStatus.TimedOut, "late").ErrorMessage.Message);
        }

        [Fact]
        public void CanWorkAndValidateResults()
        {
            // Working on with the last data still counts as success.
            Assert.True(new CanWorkResult(CanWork.WithLastData, new ResultInfoErrorText()).IsSuccess);
            Assert.False(new CanWorkResult(CanWork.No, new ResultInfoErrorText()).IsSuccess);
            // A warning is not a success.
            Assert.False(new ValidateResultInfo(ValidateResult.Warning, new ResultInfoErrorText()).IsSuccess);
            Assert.True(ValidateResultInfo.GetSuccessResult().IsSuccess);
        }

        [Fact]
        public void IPv4AddressParsesAndFormats()
        {
            IPv4Address address;
            Assert.True(IPv4Address.TryParse("127.0.0.1", out address));
            Assert.Equal("127.0.0.1", address.ToString());
            Assert.True(address == new IPv4Address(127, 0, 0, 1));
            // 256 does not fit an octet, so parsing fails.
            Assert.False(IPv4Address.TryParse("127.0.0.256", out address));
        }

        [Fact]
        public void AggregateFailsWhenOneFails()
        {
            var failure = new ResultInfo(new ResultInfoErrorText("Caption", "Message"));
            // One failure fails the whole aggregate.
            Assert.False(ResultInfo.Aggregate(new[] { ResultInfo.GetSuccessResult(), failure }).IsSuccess);
            Assert.True(ResultInfo.Aggregate(new[] { ResultInfo.GetSuccessResult() }).IsSuccess);
        }
    }
}
