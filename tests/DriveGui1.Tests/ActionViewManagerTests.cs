using System.Collections.Generic;
using BRIROTO.GUI.IBaseUserControl;
using Xunit;

// The test classes show forms; under Mono two threads making forms at once can hang: one class at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DriveGui1.Tests
{
    // J041: the action views as forms; a view asked for again by its id is the window already shown.
    public class ActionViewManagerTests
    {
        public class CountedView : ActionButtonTests.PortView
        {
            public static List<CountedView> Made = new List<CountedView>();
            public CountedView() { Made.Add(this); }
        }

        [Fact]
        public void ReopenedViewTakesTheNewPortOnItsShownControl()
        {
            var host = new TestHost();
            var views = new FormActionManager(null, host);
            var port = new ModulePort(1, true, null, null, host);
            int id = views.CreateActionView(0, 1, typeof(CountedView), new ModulePort(0, true, null, null, host), "Drive1", false);
            try
            {
                Assert.Equal(id, views.CreateActionView(id, 1, typeof(CountedView), port, "Drive1", false));
                Assert.Same(port, CountedView.Made[0].CurrentModulePort);
                Assert.True(CountedView.Made[1].IsDisposed);
            }
            finally
            {
                views.CloseAllActionViews(0, true);
            }
        }
    }
}
