using System.Runtime.InteropServices;

namespace BraneNo
{
    /// <summary>
    /// P/Invoke signatures for BraneNoTCR.dll. The constant groups share values, so 0 and 1 mean
    /// different things depending on which call returned them.
    /// </summary>
    public class TCR
    {
        #region TCRStart return values

        /// <summary>
        /// These two are results of start, query and stop calls.
        /// </summary>
        public const int TCR_SUCCESS = 0;
        public const int TCR_FAIL = 1;
        /// <summary>
        /// These three are results of TCRIsRunning.
        /// </summary>
        public const int TCR_STOPPED = 0;
        public const int TCR_RUNNING = 1;
        public const int TCR_STOPPING = 2;
        /// <summary>
        /// These are values of TCRGetLastError.
        /// </summary>
        public const int TCR_ERROR_NONE = 0;
        public const int TCR_ERROR_NOT_IMPLEMENTED = 1;
        public const int TCR_ERROR_FTDI_API_ERROR = 2;
        public const int TCR_ERROR_NO_DONGLE = 3;
        public const int TCR_ERROR_CANNOT_OPEN_PORT = 4;
        public const int TCR_ERROR_SERIAL_CONFIGURATION = 5;

        /// <summary>
        /// Values of the irigSource out parameter of TCRQuery and of CTCRStateInfo.IRIGSource.
        /// </summary>
        public const int TCR_IRIG_SOURCE_NONE = 0;
        public const int TCR_IRIG_SOURCE_TCG1 = 1;
        public const int TCR_IRIG_SOURCE_TCG2 = 2;
        public const int TCR_IRIG_SOURCE_GENERIC = 3;

        /// <summary>
        /// Year options passed to TCRSetGenericIRIGOptions and read back from
        /// TCRGetGenericIRIGOptions.
        /// </summary>
        public const int TCR_GENERIC_IRIG_CONTAINS_YEAR = 0;
        public const int TCR_GENERIC_IRIG_USES_PC_CLOCK_YEAR = 1;
        public const int TCR_GENERIC_IRIG_USES_FIXED_YEAR = 2;

        //
        // Returns the last error as TCR_ERROR_NONE, TCR_ERROR_NOT_IMPLEMENTED, TCR_ERROR_FTDI_API_ERROR,
        // TCR_ERROR_NO_DONGLE, TCR_ERROR_CANNOT_OPEN_PORT, or TCR_ERROR_SERIAL_CONFIGURATION.
        [DllImport("BraneNoTCR.dll")]
        public static extern int TCRGetLastError();

        //
        // Returns TCR_SUCCESS or TCR_FAIL.
        [DllImport("BraneNoTCR.dll")]
        public static extern int TCRStart();

        //
        // Returns TCR_SUCCESS or TCR_FAIL.
        [DllImport("BraneNoTCR.dll")]
        public static extern int TCRStart(string serialNumber);

        //
        // Returns TCR_STOPPED, TCR_RUNNING, or TCR_STOPPING.
        [DllImport("BraneNoTCR.dll")]
        public static extern int TCRIsRunning();

        //
        // Returns true/false (1/0)
        [DllImport("BraneNoTCR.dll")]
        public static extern int TCRIsSystemClockSychronized();

        //
        // Returns seconds since reset, which is TCR's knowledge of the number
        // of seconds elapsed since the clock was set.
        [DllImport("BraneNoTCR.dll")]
        public static extern int TCRSecondsSinceReset();

        //
        // Has effect only if the system is unsynchronized ('locked').
        // Will synchronize on the next leading second IRIG pulse.
        [DllImport("BraneNoTCR.dll")]
        public static extern int TCRBeginSynchronizingSystemClock();

        /// <summary>
        /// Counterpart of TCRBeginSynchronizingSystemClock.
        /// </summary>
        [DllImport("BraneNoTCR.dll")]
        public static extern int TCRStopSynchronizingSystemClock();

        /// <summary>
        /// The year argument goes with TCR_GENERIC_IRIG_USES_FIXED_YEAR.
        /// </summary>
        [DllImport("BraneNoTCR.dll")]
        public static extern int TCRSetGenericIRIGOptions(int genericIRIGYearOption, int year);

        /// <summary>
        /// Returns the current generic IRIG options, if there's a current generic IRIG source.
        /// </summary>
        /// <param name="genericIRIGYearOption">TCR_GENERIC_IRIG_CONTAINS_YEAR
        /// TCR_GENERIC_IRIG_USES_PC_CLOCK_YEAR
        /// TCR_GENERIC_IRIG_USES_FIXED_YEAR</param>
        /// <param name="year">Via a 4-digit year TCR_GENERIC_IRIG_USES_FIXED_YEAR</param>
        [DllImport("BraneNoTCR.dll")]
        public static extern int TCRGetGenericIRIGOptions(out int genericIRIGYearOption, out int year);

        /// <summary>
        /// Takes an int rather than bool, so pass 1 or 0.
        /// </summary>
        [DllImport("BraneNoTCR.dll")]
        public static extern void TCRSynchronizeWhenTracking(int synchronizeWhenTracking);

        /// <summary>
        /// Does a synchronize if the series adjustment is zero or the system is locked and
        /// either dongle says it's tracking.
        /// </summary>
        /// <returns>true or false depending on whether the clock is tracking and the time hasn't recently been set.</returns>
        [DllImport("BraneNoTCR.dll")]
        public static extern int TCRSynchronizeOnce();

        //
        // Returns TCR_SUCCESS or TCR_FAIL.
        [DllImport("BraneNoTCR.dll")]
        public static extern int TCRQuery(out int dayOfYear, out int year, out int month, out int day,
            out int hour, out int minute, out int second, out int milliseconds, out int receiverStatus, out int irigSource);

        //
        // Always returns success!
        [DllImport("BraneNoTCR.dll")]
        public static extern int TCRStop();

        #endregion
    }
}
