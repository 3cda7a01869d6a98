/*
 * Snapshot of the time-code reader's state, filled by Update from the TCR calls and the CTCREx
 * queries, with derived properties that turn source and receiver codes into flags and display
 * text. A new instance reports no IRIG source, -1 receiver status and the current UTC time. Update
 * reads error, fit and adjustment values only when the reader is running and the query succeeds;
 * otherwise those fields keep their previous values while source, status and time are reset.
 * CDiagnosticsWindow graphs and logs these fields.
 */
using System;

namespace WPFGUI
{
    public class CTCRStateInfo
    {
        public int IRIGSource;                  // BraneNo.TCR.TCR_IRIG_SOURCE_NONE BraneNo.TCR.TCR_IRIG_SOURCE_TCG1 BraneNo.TCR.TCR_IRIG_SOURCE_TCG2 BraneNo.TCR.TCR_IRIG_SOURCE_GENERIC

        /// <summary>
        /// Positive: TCG is behind the PC clock, negative: TCG is ahead of PC clock
        /// No relationship between magnitude of ClockDifference and the error between TCG and PC clock
        /// </summary>
        public int ClockDifference;
        /// <summary>
        /// -1 marks no valid reading; Update sets it whenever the query fails or the reader is not
        /// running.
        /// </summary>
        public int ReceiverStatus;

        /// <summary>
        /// The time the state was queried.
        /// </summary>
        public DateTime TimeAtUpdate;

        /// <summary>
        /// True only when the reader is running and TCRIsSystemClockSychronized returns exactly 1.
        /// </summary>
        public bool IsSychronized;
        /// <summary>
        /// Refreshed after each successful query; the diagnostics window uses it as the x value and
        /// clears its graph when it reads 0.
        /// </summary>
        public int SecondsSinceReset;
        /// <summary>
        /// Copied from the query even when it fails, then replaced by the PC clock's day of year on
        /// any invalid update.
        /// </summary>
        public int DayOfYear;

        //
        // Characterization information from BraneNo.CTCREx.TCRQueryFit
        //
        public bool FitCalibrating;
        public ulong FitSec;
        public double FitSlope;
        public double FitIntercept;
        public double FitError;

        //
        // Source adjustment information 
        //

        public int ClockSetCount;
        /// <summary>
        /// The diagnostics window stores this as each point's QuantumAdjustment.
        /// </summary>
        public int QuantumDelta;
        public int DeltaAccumulator;

        public CTCRStateInfo()
        {
            IRIGSource = BraneNo.TCR.TCR_IRIG_SOURCE_NONE;
            ClockDifference = -1;
            ReceiverStatus = -1;
            // Until a successful Update, the snapshot time is the moment of construction.
            TimeAtUpdate = DateTime.UtcNow;
        }

        /// <summary>
        /// Both TCG inputs count; the generic IRIG source does not.
        /// </summary>
        public bool IsTCG { get { return IRIGSource == BraneNo.TCR.TCR_IRIG_SOURCE_TCG1 || IRIGSource == BraneNo.TCR.TCR_IRIG_SOURCE_TCG2; } }
        public bool IsGenericIRIG { get { return IRIGSource == BraneNo.TCR.TCR_IRIG_SOURCE_GENERIC; } }

        public string ReceiverStatusString 
        { 
            get 
            {
                // Receiver codes are only read for TCG inputs, so any other source shows N/A
                // whatever ReceiverStatus holds.
                if (!IsTCG)
                {
                    return "N/A";
                }

                // Codes pair up: 0-1 tracking, 2 and 4 acquiring, 3 and 5 re-acquiring, 6-7 no
                // PPS, 8-9 no GPS; any other value is unknown. For example 5 gives "5:
                // re-acquiring".
                switch (ReceiverStatus)
                {
                    case 2: return string.Format("{0}: acquiring", ReceiverStatus);
                    case 4: return string.Format("{0}: acquiring", ReceiverStatus);
                    case 3: return string.Format("{0}: re-acquiring", ReceiverStatus);
                    case 5: return string.Format("{0}: re-acquiring", ReceiverStatus);
                    case 0: return string.Format("{0}: tracking", ReceiverStatus);
                    case 1: return string.Format("{0}: tracking", ReceiverStatus);
                    case 8: return string.Format("{0}: fault (no GPS)", ReceiverStatus);
                    case 9: return string.Format("{0}: fault (no GPS)", ReceiverStatus);
                    case 6: return string.Format("{0}: fault (no PPS)", ReceiverStatus);
                    case 7: return string.Format("{0}: fault (no PPS)", ReceiverStatus);
                    default: return string.Format("{0}: unknown", ReceiverStatus);
                }
            } 
        }

        public bool IsTCGTracking 
        {
            get
            {
                if (!IsTCG)
                {
                    return false;
                }

                // Matches the two codes that ReceiverStatusString shows as tracking.
                return ReceiverStatus == 0 || ReceiverStatus == 1;
            }
        }

        public string IRIGSourceString
        {
            get
            {
                switch(IRIGSource)
                {
                    case BraneNo.TCR.TCR_IRIG_SOURCE_NONE: return "PC clock; no IRIG-B input";
                    case BraneNo.TCR.TCR_IRIG_SOURCE_TCG1: return "TCG1";
                    case BraneNo.TCR.TCR_IRIG_SOURCE_TCG2: return "TCG2";
                    case BraneNo.TCR.TCR_IRIG_SOURCE_GENERIC: return "generic IRIG-B";
                    default:return "unknown";
                }
            }
        }

        /// <summary>
        /// Returns whether the error is defined, as the error could be undefined if we don't have enough
        /// data to compare against.
        /// </summary>
        public bool ErrorUndefined
        {
            get
            {
                // True when MillisecondError is infinite, NaN, or exactly double.MaxValue or
                // MinValue; the diagnostics window then shows N/A.
                return double.IsInfinity(MillisecondError) || double.IsNaN(MillisecondError) || double.MaxValue == MillisecondError || double.MinValue == MillisecondError;
            }
        }

        #region MillisecondError

        /// <summary>
        /// Returns the error between the TCG time and the PC clock
        /// </summary>
        public double MillisecondError;

        #endregion

        #region OutlierDiscarded

        /// <summary>
        /// Returns whether there was an outlier discarded (the error was unusually large)
        /// </summary>
        public bool OutlierDiscarded;

        #endregion

        public void Update()
        {
            // Stays true unless the query succeeds, and decides whether the time fields fall back
            // to the PC clock at the end.
            bool invalid = true;

            if (BraneNo.TCR.TCRIsRunning() == BraneNo.TCR.TCR_RUNNING)
            {
                int dayOfYear, year, month, day, hour, minute, second, milliseconds, status, irigSource;
                int tcrQuery = BraneNo.TCR.TCRQuery(out dayOfYear, out year, out month, out day, out hour, out minute, out second, out milliseconds, out status, out irigSource);

                // Assigned before the result is checked; after a failed query the fallback below
                // overwrites it.
                DayOfYear = dayOfYear;

                if (tcrQuery == BraneNo.TCR.TCR_SUCCESS)
                {
                    // Treats the reported month as zero-based, since DateTime months run 1-12: a
                    // reported 0 becomes January. Out-of-range parts make the DateTime constructor
                    // throw.
                    TimeAtUpdate = new DateTime(year, month + 1, day, hour, minute, second, milliseconds, DateTimeKind.Utc);
                    invalid = false;

                    ReceiverStatus = status;
                    IRIGSource = irigSource;
                    SecondsSinceReset = BraneNo.TCR.TCRSecondsSinceReset();

                    //
                    // Get characterization information
                    //
                    int perfDataDiscard;
                    // Writes straight into MillisecondError; a nonzero discard value sets
                    // OutlierDiscarded.
                    BraneNo.CTCREx.TCRQueryPerformance(out MillisecondError, out perfDataDiscard);

                    OutlierDiscarded = perfDataDiscard != 0;
                   
                    //
                    // Get fit information
                    //
                    BraneNo.CTCREx.TCRQueryFit(out FitCalibrating, out FitSec, out FitSlope, out FitIntercept,
                        out FitError);
                    
                    //
                    // Get source adjustment information 
                    //

                    BraneNo.CTCREx.TCRQueryClockSetCount(out ClockSetCount);
                    BraneNo.CTCREx.TCRQueryQuantumDelta(out QuantumDelta);
                    BraneNo.CTCREx.TCRGetDeltaAccumulator(out DeltaAccumulator);
                }
                else
                {
                    // A failed query keeps the previous error, fit and adjustment values; only
                    // source and status are reset.
                    IRIGSource = BraneNo.TCR.TCR_IRIG_SOURCE_NONE;
                    ReceiverStatus = -1;
                }

                // Read whenever the reader is running, even after a failed query.
                IsSychronized = BraneNo.TCR.TCRIsSystemClockSychronized() == 1;
            }
            else
            {
                IsSychronized = false;
                IRIGSource = BraneNo.TCR.TCR_IRIG_SOURCE_NONE;
                ReceiverStatus = -1;
            }

            if (invalid)
            {
                // Falls back to the PC's UTC clock, so DayOfYear matches TimeAtUpdate after any
                // invalid update.
                TimeAtUpdate = DateTime.UtcNow;
                DayOfYear = TimeAtUpdate.DayOfYear;
            }
        }
    }
}
