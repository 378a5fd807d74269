using System;
using System.Diagnostics;
using System.Threading;
using SELDALOR.ScanManager;
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
using Xunit;

namespace Sweep.Tests
{
    public class ScanManagerTests
    {
        private class Counting : ScanItemTransaction
        {
            public int Count;
            public object LastState;
            public override string Name { get { return "counting"; } }
            /// <summary>
            /// Execute runs on the scan thread while the test polls Count, so the increment is
            /// atomic.
            /// </summary>
            public override void Execute(object state) { LastState = state; Interlocked.Increment(ref Count); }
        }

        [Fact]
        public void ScanRunsARunOnceItemOnceAndAPeriodicItemRepeatedly()
        {
            Counting once = new Counting();
            Counting periodic = new Counting();
            using (ScanManager manager = new ScanManager(null, 10))
            {
                // A period of 0 runs the item once, and the state given here is passed to Execute.
                manager.Add(0, once, "state");
                manager.Add(30, periodic, null);
                manager.Start();

                Stopwatch watch = Stopwatch.StartNew();
                // The wait is capped at 10 s, so a stalled scan fails the assert instead of
                // hanging the run.
                while (periodic.Count < 3 && watch.ElapsedMilliseconds < 10000)
                {
                    Thread.Sleep(10);
                }
                // Stopping here means no further scans change the counts before they are checked.
                manager.Stop();
            }

            Assert.True(periodic.Count >= 3);
            Assert.Equal(1, once.Count);
            Assert.Equal("state", once.LastState);
        }

        [Fact]
        public void RemovedItemIsNoLongerScanned()
        {
            Counting removed = new Counting();
            Counting kept = new Counting();
            using (ScanManager manager = new ScanManager(null, 10))
            {
                manager.Add(20, removed, null);
                manager.Add(20, kept, null);
                // The item is removed before Start, so it must never execute.
                manager.Remove(removed);
                manager.Start();

                Stopwatch watch = Stopwatch.StartNew();
                while (kept.Count < 2 && watch.ElapsedMilliseconds < 10000)
                {
                    Thread.Sleep(10);
                }
            }

            Assert.True(kept.Count >= 2);
            Assert.Equal(0, removed.Count);
        }
    }
}
