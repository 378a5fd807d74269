using System;
using System.Collections.Generic;
using SELDALOR.TransactionManager;
using Xunit;

namespace Sweep.Tests
{
    public class TransactionManagerTests
    {
        private readonly List<string> log_ = new List<string>();

        private class Step : ITransaction
        {
            private readonly string name_;
            private readonly List<string> log_;
            private bool ready_;
            public bool Fixable = true;
            public bool Succeeds = true;
            public ITransaction NextStep;
            public Action OnExecute;

            public Step(string name, List<string> log, bool ready = true)
            {
                name_ = name;
                log_ = log;
                ready_ = ready;
            }

            /// <summary>
            /// Every phase logs its call, so the log records the order in which Run drives the
            /// phases.
            /// </summary>
            public bool CheckPreconditions() { log_.Add(name_ + ".pre"); return ready_; }
            public void TakeCorrectiveAction() { log_.Add(name_ + ".fix"); ready_ = Fixable; }
            public void Execute() { log_.Add(name_ + ".run"); if (OnExecute != null) OnExecute(); }
            public bool CheckPostconditions() { log_.Add(name_ + ".post"); return Succeeds; }
            public void HandleFailureStates() { log_.Add(name_ + ".fail"); }
            public ITransaction Next() { log_.Add(name_ + ".next"); return NextStep; }
        }

        [Fact]
        public void RunWalksTheChainFixingPreconditionsAndHandlingFailures()
        {
            Step second = new Step("B", log_) { Succeeds = false };
            Step first = new Step("A", log_, ready: false) { NextStep = second };

            new TransactionManager().Run(first);

            // Preconditions are checked twice even when the first check passes. A failed check
            // gets a corrective action before the second check. Failed postconditions call
            // HandleFailureStates, and Next is still followed.
            Assert.Equal(new[]
            {
                "A.pre", "A.fix", "A.pre", "A.run", "A.post", "A.next",
                "B.pre", "B.pre", "B.run", "B.post", "B.fail", "B.next",
            }, log_);
        }

        [Fact]
        public void UnfixablePreconditionSkipsOnlyExecute()
        {
            Step step = new Step("A", log_, ready: false) { Fixable = false };

            new TransactionManager().Run(step);

            // An unfixable precondition skips Execute only: postconditions and Next still run.
            Assert.Equal(new[] { "A.pre", "A.fix", "A.pre", "A.post", "A.next" }, log_);
        }

        [Fact]
        public void ALaterRunPreemptsTheRunningStreamAtTheNextPhase()
        {
            TransactionManager manager = new TransactionManager();
            Step preempting = new Step("C", log_);
            Step first = new Step("A", log_) { NextStep = new Step("B", log_) };
            // Run is entered again from inside the running step's Execute.
            first.OnExecute = () => manager.Run(preempting);

            manager.Run(first);

            // The running stream stops at its next phase: A never reaches post or next, and B
            // never starts.
            Assert.Equal(new[] { "A.pre", "A.pre", "A.run", "C.pre", "C.pre", "C.run", "C.post", "C.next" }, log_);
        }

        [Fact]
        public void AStreamThatThrowsLetsTheNextRunExecute()
        {
            TransactionManager manager = new TransactionManager();
            Step failing = new Step("A", log_) { OnExecute = () => { throw new InvalidOperationException(); } };

            // The exception reaches the caller, and the manager must not stay busy afterwards, so
            // B runs in full.
            Assert.Throws<InvalidOperationException>(() => manager.Run(failing));
            manager.Run(new Step("B", log_));

            Assert.Equal(new[] { "A.pre", "A.pre", "A.run", "B.pre", "B.pre", "B.run", "B.post", "B.next" }, log_);
        }
    }
}
