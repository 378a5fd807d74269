using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using Xunit;

namespace DriveModel.Tests
{
    public class UpdateCollectionTests
    {
        // A list that shows the same parameter twice hands its values over with the repeat.
        [Fact]
        public void ResetWithARepeatedItemKeepsItOnce()
        {
            var a = new ConnectionStatusData<Connection_Unconnected>(Connection_Unconnected.Instance);
            using (var updates = new TimedUpdates())
            {
                updates.ListenUpdates.ResetCollectionTo(new IChangingValue[] { a, a });
                Assert.Equal(1, updates.ListenUpdates.Count);
            }
        }
    }
}
