/*
 * Runs CTCRStateInfo.Update against the driver's input file and checks the state's display rules.
 * Poll repeats one worker poll, so the driver input must be written before Poll. Otherwise the
 * reader fails to start and the state falls back to the PC clock. The reader's run state and the
 * input file carry over between calls within a test, and the base class clears both after each
 * test. The theory tests set IRIGSource, ReceiverStatus or MillisecondError directly and never
 * call the driver.
 */
using System;
using Xunit;

namespace WPFGUI.Tests
{
    /// <summary>
    /// CTCRStateInfo.Update against the stand-in driver, and the state's display rules.
    /// </summary>
    public class CTCRStateInfoTests : StandInDriverTest
    {
        /// <summary>
        /// This covers the time that passes between Update taking its time and the assertion
        /// reading DateTime.UtcNow.
        /// </summary>
        private static readonly TimeSpan _tolerance = TimeSpan.FromSeconds(2);

        /// <summary>
        /// One poll of CMainWindow's worker: the state is read, and a stopped reader is started
        /// and the state read again.
        /// </summary>
        private static CTCRStateInfo Poll()
        {
            var state = new CTCRStateInfo();
            state.Update();
            // Because of &&, TCRStart is only tried when the reader is stopped. If it fails, the
            // state keeps the values from the first Update.
            if (BraneNo.TCR.TCRIsRunning() != BraneNo.TCR.TCR_RUNNING && BraneNo.TCR.TCRStart() == BraneNo.TCR.TCR_SUCCESS)
            {
                state.Update();
            }
            return state;
        }

        /// <summary>
        /// These are the values Update leaves when the driver gives no data: the PC's UTC time, no
        /// IRIG source, receiver status -1, and no synchronization.
        /// </summary>
        private static void AssertPCClockFallback(CTCRStateInfo state)
        {
            Assert.InRange((state.TimeAtUpdate - DateTime.UtcNow).Duration(), TimeSpan.Zero, _tolerance);
            Assert.Equal(state.TimeAtUpdate.DayOfYear, state.DayOfYear);
            Assert.Equal(BraneNo.TCR.TCR_IRIG_SOURCE_NONE, state.IRIGSource);
            Assert.Equal(-1, state.ReceiverStatus);
            Assert.False(state.IsSychronized);
        }

        [Fact]
        public void UpdateReadsTimeAndStatisticsFromTheRunningReader()
        {
            // IRIG time 40 days behind the PC clock, so a wrong month would show.
            SetInput("source=2", "status=4", "offset_ms=-3456000000", "error_ms=2.5", "outlier=1",
                "calibrating=1", "fit_sec=120", "slope=0.25", "intercept=-1.5", "fit_error=0.75",
                "clock_sets=3", "quantum_delta=-4", "delta_accumulator=7");

            CTCRStateInfo state = Poll();

            // The previous test's Dispose stopped the reader, so Poll must have started it here.
            Assert.Equal(BraneNo.TCR.TCR_RUNNING, BraneNo.TCR.TCRIsRunning());
            Assert.Equal(DateTimeKind.Utc, state.TimeAtUpdate.Kind);
            // An offset_ms of -3,456,000,000 is -3,456,000 s, which is 40 × 86,400 s. That is why
            // the expected time is the PC clock minus 40 days.
            Assert.InRange((state.TimeAtUpdate - DateTime.UtcNow.AddDays(-40)).Duration(), TimeSpan.Zero, _tolerance);
            Assert.Equal(state.TimeAtUpdate.DayOfYear, state.DayOfYear);
            // Source 2 is named TCG2, and status 4 with a TCG source reads "4: acquiring".
            Assert.Equal("TCG2", state.IRIGSourceString);
            Assert.Equal("4: acquiring", state.ReceiverStatusString);
            Assert.Equal(2.5, state.MillisecondError);
            Assert.True(state.OutlierDiscarded);
            Assert.True(state.FitCalibrating);
            Assert.Equal(120UL, state.FitSec);
            Assert.Equal(0.25, state.FitSlope);
            Assert.Equal(-1.5, state.FitIntercept);
            Assert.Equal(0.75, state.FitError);
            Assert.Equal(3, state.ClockSetCount);
            Assert.Equal(-4, state.QuantumDelta);
            Assert.Equal(7, state.DeltaAccumulator);
            // The reader was just started, so little time has passed since its reset.
            Assert.InRange(state.SecondsSinceReset, 0, 2);
            // Synchronizing the system clock was never begun in this test.
            Assert.False(state.IsSychronized);
        }

        [Fact]
        public void UpdateWithNoReaderShowsThePCClock()
        {
            CTCRStateInfo state = Poll();

            // Without an input file, starting fails again, so Poll's second Update never ran.
            Assert.Equal(BraneNo.TCR.TCR_FAIL, BraneNo.TCR.TCRStart());
            Assert.Equal(BraneNo.TCR.TCR_STOPPED, BraneNo.TCR.TCRIsRunning());
            AssertPCClockFallback(state);
        }

        [Fact]
        public void UpdateAfterAFailedQueryShowsThePCClockAndKeepsTheLastFit()
        {
            SetInput("source=1", "status=0", "offset_ms=-3456000000", "slope=0.25");
            CTCRStateInfo state = Poll();
            // Source 1 is TCG1, and status 0 counts as tracking for a TCG source.
            Assert.True(state.IsTCGTracking);

            // The reader stays running, but its next query has no input to decode.
            RemoveInput();
            state.Update();

            AssertPCClockFallback(state);
            // A failed query resets the time fields but leaves the fit values from the last good
            // Update.
            Assert.Equal(0.25, state.FitSlope);
        }

        [Fact]
        public void SynchronizedClockIsReportedUntilTheSourceIsLost()
        {
            SetInput("source=3");
            Poll();
            // Both calls come after Poll, so the reader is already running when synchronizing
            // begins.
            BraneNo.TCR.TCRSynchronizeWhenTracking(0);
            Assert.Equal(BraneNo.TCR.TCR_SUCCESS, BraneNo.TCR.TCRBeginSynchronizingSystemClock());

            // A fresh state ensures IsSychronized reflects this Update alone.
            var state = new CTCRStateInfo();
            state.Update();
            Assert.True(state.IsSychronized);
            Assert.True(state.IsGenericIRIG);

            // What makes CMainWindow cancel the "Update system clock" checkbox.
            SetInput("source=0");
            // Source 0 means no IRIG input, so synchronization is reported as lost.
            state.Update();
            Assert.False(state.IsSychronized);
            Assert.Equal(BraneNo.TCR.TCR_IRIG_SOURCE_NONE, state.IRIGSource);
        }

        [Theory]
        [InlineData(BraneNo.TCR.TCR_IRIG_SOURCE_TCG1, 1, "1: tracking", true)]
        [InlineData(BraneNo.TCR.TCR_IRIG_SOURCE_TCG2, 0, "0: tracking", true)]
        [InlineData(BraneNo.TCR.TCR_IRIG_SOURCE_TCG1, 2, "2: acquiring", false)]
        [InlineData(BraneNo.TCR.TCR_IRIG_SOURCE_TCG1, 5, "5: re-acquiring", false)]
        [InlineData(BraneNo.TCR.TCR_IRIG_SOURCE_TCG2, 7, "7: fault (no PPS)", false)]
        [InlineData(BraneNo.TCR.TCR_IRIG_SOURCE_TCG2, 9, "9: fault (no GPS)", false)]
        [InlineData(BraneNo.TCR.TCR_IRIG_SOURCE_TCG1, 12, "12: unknown", false)]
        [InlineData(BraneNo.TCR.TCR_IRIG_SOURCE_GENERIC, 0, "N/A", false)]
        [InlineData(BraneNo.TCR.TCR_IRIG_SOURCE_NONE, 1, "N/A", false)]
        public void ReceiverStatusAndTrackingHoldForTCGSourcesOnly(int source, int status, string expected, bool tracking)
        {
            // The fields are set directly, so only the display rules are tested, with no driver
            // call.
            var state = new CTCRStateInfo { IRIGSource = source, ReceiverStatus = status };

            // Only TCG sources show a numbered status. Statuses 0 and 1 are tracking, any other
            // status is not, and an unlisted status reads "unknown".
            Assert.Equal(expected, state.ReceiverStatusString);
            Assert.Equal(tracking, state.IsTCGTracking);
        }

        [Theory]
        [InlineData(BraneNo.TCR.TCR_IRIG_SOURCE_NONE, "PC clock; no IRIG-B input", false, false)]
        [InlineData(BraneNo.TCR.TCR_IRIG_SOURCE_TCG1, "TCG1", true, false)]
        [InlineData(BraneNo.TCR.TCR_IRIG_SOURCE_TCG2, "TCG2", true, false)]
        [InlineData(BraneNo.TCR.TCR_IRIG_SOURCE_GENERIC, "generic IRIG-B", false, true)]
        [InlineData(4, "unknown", false, false)]
        public void IRIGSourceIsNamedAndClassified(int source, string expected, bool isTCG, bool isGenericIRIG)
        {
            var state = new CTCRStateInfo { IRIGSource = source };

            // A source outside the four named values, such as 4, is shown as "unknown" and classed
            // as neither TCG nor generic.
            Assert.Equal(expected, state.IRIGSourceString);
            Assert.Equal(isTCG, state.IsTCG);
            Assert.Equal(isGenericIRIG, state.IsGenericIRIG);
        }

        [Theory]
        [InlineData(double.NaN, true)]
        [InlineData(double.PositiveInfinity, true)]
        [InlineData(double.MaxValue, true)]
        [InlineData(double.MinValue, true)]
        [InlineData(-12.5, false)]
        public void ErrorIsUndefinedOnlyWithoutRealData(double millisecondError, bool undefined)
        {
            // NaN, either infinity and both double extremes all mean that no real error has been
            // measured yet, while an ordinary finite value such as -12.5 counts as defined.
            var state = new CTCRStateInfo { MillisecondError = millisecondError };

            Assert.Equal(undefined, state.ErrorUndefined);
        }
    }
}
