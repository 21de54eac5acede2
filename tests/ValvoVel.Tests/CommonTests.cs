/*
 * Checks three Common helpers by their results: null detection, percentage arithmetic and
 * formatting, and reading a thread's state. The thread test drives a thread through running,
 * finished and aborted states.
 */
using System;
using System.Threading;
using Xunit;

// The WinForms tests share one X display, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValvoVel.Tests
{
    public class CommonTests
    {
        [Fact]
        public void IsNullCountsNullAndDBNull()
        {
            Assert.True(Common.IsNull(null));
            Assert.True(Common.IsNull(DBNull.Value));
            Assert.False(Common.IsNull(1));
        }

        [Fact]
        public void Percentages()
        {
            // 1 of 3 is 33.33 percent. The integer form drops the fraction to 33 and the double
            // form keeps two decimals.
            Assert.Equal(33, Common.GetPercentage(1, 3));
            Assert.Equal(33.33, Common.GetPercentageDouble(1, 3));
            Assert.Equal("33%", Common.GetPercentageString(1, 3));
            // With the extra pair of arguments, 2 of 4 gives 38% rather than 50%, so those
            // arguments take part in the calculation.
            Assert.Equal("38%", Common.GetPercentageString(2, 4, 1, 2));
        }

        [Fact]
        public void IsStoppedOrAbortedReadsTheStateFlags()
        {
            // A null thread counts as stopped.
            Assert.True(Common.IsStoppedOrAborted(null));

            ManualResetEvent go = new ManualResetEvent(false);
            Thread running = new Thread(() => go.WaitOne()) { IsBackground = true };
            running.Start();
            Assert.False(Common.IsStoppedOrAborted(running));
            // Setting the event lets the thread's body return, and Join waits until the thread has
            // fully stopped before the state is read again.
            go.Set();
            running.Join();
            Assert.True(Common.IsStoppedOrAborted(running));

            Thread aborted = new Thread(() => Thread.Sleep(Timeout.Infinite));
            aborted.Start();
            // The pause gives the thread time to start before Abort is called on it.
            Thread.Sleep(100);
            aborted.Abort();
            aborted.Join();
            Assert.True(Common.IsStoppedOrAborted(aborted));
        }
    }
}
