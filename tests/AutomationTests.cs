/*
 * Tests the multi-state display instrument through its automation interfaces. The first test hosts
 * the instrument on its own STA thread that pumps a Windows Forms loop, drives it from a separate
 * worker thread, and checks that state selection, painting and the ActiveStateChanged and
 * Invalidated events all happen on that UI thread. Painted results are judged by scanning pixels
 * for a dominant red or green channel. The other tests check that an out-of-range state index
 * gives null and logs one error, that an undefined display mode leaves the current mode unchanged,
 * and that each listed member throws COMException "Object is invalid." after Delete.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using torneTec.Common.Automation.Enums;
using torneTec.Visualization.Automation;
using Xunit;

namespace torneTec.Visualization.Instruments.Tests
{
    public class AutomationTests
    {
        /// <summary>
        /// Red sets only the low byte (R = 255) and Green only the middle byte (G = 255), so they
        /// match channels 0 and 1 of Shows.
        /// </summary>
        private const int Red = 0x0000FF, Green = 0x00FF00; // OLE colours 0x00BBGGRR

        // The host's UI thread: a Windows Forms message loop that owns the instrument.
        private sealed class UiThread : IDisposable
        {
            private readonly Thread m_Thread;
            // Mono's context and Application.ExitThread reach the first Windows Forms thread only: a control of
            // this thread carries the calls, and the loop ends on a flag.
            private Control m_Control;
            /// <summary>
            /// Written by Dispose on the test thread and read by the loop on the UI thread;
            /// volatile makes the loop see the write.
            /// </summary>
            private volatile bool m_Stop;

            /// <summary>
            /// Created on the UI thread, so that thread owns it, and set before ready.Set, so the
            /// constructor can read it once Wait returns.
            /// </summary>
            public MultiStateDisplayInstrument Instrument { get; private set; }

            public UiThread()
            {
                // Signalled only after the control and the instrument exist, so Send and
                // Instrument can be used as soon as the constructor returns.
                var ready = new ManualResetEventSlim();
                m_Thread = new Thread(() =>
                {
                    SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                    m_Control = new Control();
                    // Control.Invoke needs a window handle, so without CreateControl every Send
                    // would fail.
                    m_Control.CreateControl();
                    Instrument = TestPanel.NewInstrument();
                    ready.Set();
                    while (!m_Stop)
                    {
                        Application.DoEvents();
                        Thread.Sleep(1);
                    }
                });
                // Windows Forms expects an STA thread. IsBackground lets the process still exit if
                // Dispose's Join times out.
                m_Thread.SetApartmentState(ApartmentState.STA);
                m_Thread.IsBackground = true;
                m_Thread.Start();
                // If the thread never becomes ready, the test fails after 10 seconds instead of
                // hanging.
                Assert.True(ready.Wait(10000));
            }

            public int Id => m_Thread.ManagedThreadId;

            /// <summary>
            /// Runs the call on the UI thread and blocks until it returns, then casts Invoke's
            /// object result back to T.
            /// </summary>
            public T Send<T>(Func<T> call)
            {
                return (T)m_Control.Invoke(call);
            }

            public void Dispose()
            {
                // The loop sees the flag on its next pass, which is at most about one DoEvents and
                // a 1 ms sleep later.
                m_Stop = true;
                Assert.True(m_Thread.Join(10000));
            }
        }

        // Runs the body on a worker thread (not the UI thread) and fails instead of hanging.
        private static void OffUiThread(Action body)
        {
            // A thread of its own: Mono's sound player may hold every thread-pool worker.
            Exception failure = null;
            // The exception is caught here and rethrown on the test thread, because an unhandled
            // exception on a plain thread would end the whole process.
            var worker = new Thread(() => { try { body(); } catch (Exception e) { failure = e; } });
            worker.Start();
            Assert.True(worker.Join(30000), "automation call did not return");
            if (failure != null)
            {
                // Wrapping keeps the worker's exception, with its stack trace, as the inner
                // exception.
                throw new AggregateException(failure);
            }
        }

        // Whether the painted instrument has a pixel of the colour whose channel (0 = R, 1 = G) dominates.
        private static bool Shows(Bitmap bitmap, int channel)
        {
            for (int x = 0; x < bitmap.Width; x++)
            {
                for (int y = 0; y < bitmap.Height; y++)
                {
                    Color c = bitmap.GetPixel(x, y);
                    int main = channel == 0 ? c.R : c.G, other = channel == 0 ? c.G : c.R;
                    // Pure red (255, 0, 0) passes, since 255 > 2*0+40. Orange (255, 165, 0) fails,
                    // since 255 is not above 2*165+40 = 370. Any grey fails, so only a strongly
                    // tinted pixel counts.
                    if (main > 2 * other + 40 && main > 2 * c.B + 40)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        [Fact]
        public void CallerOnAnotherThreadBuildsStatesAndFollowsTheSignal()
        {
            new Control().CreateControl(); // the host's UI thread need not be the first Windows Forms thread
            using (var ui = new UiThread())
            {
                var instrument = ui.Instrument;
                var threads = new List<int>();
                var changes = new List<IViMultiStateInterval>();
                IViMultiStateInterval low = null, high = null;
                // Both handlers record the id of whichever thread raised them; the final assertion
                // requires every id to be the UI thread's.
                instrument.Invalidated += (s, e) => threads.Add(Thread.CurrentThread.ManagedThreadId);
                ((IViMultiStateDisplayInstrumentEvents)instrument).ActiveStateChanged += (inst, old) =>
                {
                    threads.Add(Thread.CurrentThread.ManagedThreadId);
                    changes.Add(old);
                };
                // Every automation call below comes from a thread that does not own the
                // instrument.
                OffUiThread(() =>
                {
                    var automation = (IViMultiStateDisplayInstrument)instrument;
                    automation.MainVariable = "Signal";
                    low = automation.States.Add();
                    high = automation.States.Add();
                    // The two ranges meet at 10, so the values used (5 and 15) stay clear of that
                    // shared boundary.
                    low.RangeMinSource = 0;
                    low.RangeMaxSource = 10;
                    low.Led.Color = Red;
                    low.Message.Text = "Low";
                    high.RangeMinSource = 10;
                    high.RangeMaxSource = 20;
                    high.Led.Color = Green;
                    high.Message.Text = "High";
                    automation.DisplayMode = MultiStateDisplayModeConstants.MultiStateDisplayModeLed;

                    // 5 lies in low's 0..10, so low becomes active and its red LED must be
                    // painted.
                    automation.Value = 5;
                    Assert.Same(low, automation.ActiveState);
                    Assert.Equal(Red, automation.ActiveState.Led.Color);
                    // Painting is routed through Send so it runs on the thread that owns the
                    // instrument.
                    Assert.True(Shows(ui.Send(() => TestPanel.Paint(instrument)), 0));

                    automation.Value = 15;
                    Assert.Same(high, automation.ActiveState);
                    Assert.Equal("High", automation.ActiveState.Message.Text);
                    Assert.Equal(MultiStateDisplayModeConstants.MultiStateDisplayModeLed, automation.DisplayMode);
                    Assert.Equal(2, automation.States.Count);
                    Bitmap shown = ui.Send(() => TestPanel.Paint(instrument));
                    Assert.True(Shows(shown, 1));
                    // After the switch to high, no red pixel may remain from the earlier state.
                    Assert.False(Shows(shown, 0));
                });
                // The first change reports null as the old state because none was active before 5;
                // the second reports low.
                Assert.Equal(2, changes.Count);
                Assert.Null(changes[0]);
                Assert.Same(low, changes[1]);
                Assert.NotEmpty(threads);
                Assert.All(threads, id => Assert.Equal(ui.Id, id));
            }
        }

        [Fact]
        public void ItemOutOfRangeReportsErrorAndUndefinedDisplayModeIsIgnored()
        {
            // This instrument is created directly on the test thread, with no UI thread.
            var automation = (IViMultiStateDisplayInstrument)TestPanel.NewInstrument();
            automation.States.Add();
            var errors = ((MultiStateDisplayInstrument)automation).VisualizationErrorManager.Errors;
            // The count is taken after setup, so the next assertion measures only the Item call.
            int before = errors.Count;

            // Only one state exists, so index 99 is out of range: the call must return null, not
            // throw, and log exactly one error.
            Assert.Null(automation.States.Item(99));
            Assert.Equal(before + 1, errors.Count);

            automation.DisplayMode = MultiStateDisplayModeConstants.MultiStateDisplayModeText;
            // 7 is cast straight into the enum; the assertion expects the earlier Text mode to
            // survive it.
            automation.DisplayMode = (MultiStateDisplayModeConstants)7;
            Assert.Equal(MultiStateDisplayModeConstants.MultiStateDisplayModeText, automation.DisplayMode);
        }

        [Theory]
        [InlineData("Instrument.States")]
        [InlineData("Instrument.DisplayMode")]
        [InlineData("Instrument.Select")]
        [InlineData("States.Add")]
        [InlineData("State.RangeMinSource")]
        [InlineData("State.Remove")]
        [InlineData("Led.Color")]
        [InlineData("Message.Text")]
        [InlineData("DefaultState.Message")]
        public void MembersThrowOnceDeleted(string member)
        {
            // The child objects are fetched before Delete, so each later call goes through a
            // reference obtained while the instrument was still alive.
            var automation = (IViMultiStateDisplayInstrument)TestPanel.NewInstrument();
            IViMultiStateIntervals states = automation.States;
            IViMultiStateInterval state = states.Add();
            IViLed led = state.Led;
            IViMessage message = state.Message;
            IViMultiStateIntervalBase defaultState = automation.DefaultState;
            automation.Delete();

            // Each entry touches one member; the asserts inside the lambdas are only reached if
            // that member fails to throw.
            var calls = new Dictionary<string, Action>
            {
                { "Instrument.States", () => Assert.NotNull(automation.States) },
                { "Instrument.DisplayMode", () => automation.DisplayMode = MultiStateDisplayModeConstants.MultiStateDisplayModeText },
                { "Instrument.Select", () => automation.Select() },
                { "States.Add", () => states.Add() },
                { "State.RangeMinSource", () => state.RangeMinSource = 1 },
                { "State.Remove", () => state.Remove() },
                { "Led.Color", () => Assert.Equal(0, led.Color) },
                { "Message.Text", () => message.Text = "x" },
                { "DefaultState.Message", () => Assert.NotNull(defaultState.Message) },
            };
            // xUnit's Assert.Throws requires exactly COMException, not a derived type, and the
            // message must match exactly.
            var error = Assert.Throws<COMException>(calls[member]);
            Assert.Equal("Object is invalid.", error.Message);
        }
    }
}
