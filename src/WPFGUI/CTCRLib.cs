using System;
using System.Runtime.InteropServices;

namespace WPFGUI
{
    //
    // DLL wrapper over C++ code.
    //
    public class CTCRLib
    {

        //
        // Returns the last error as TCR_ERROR_NONE, TCR_ERROR_NOT_IMPLEMENTED, TCR_ERROR_FTDI_API_ERROR,
        // TCR_ERROR_NO_DONGLE, TCR_ERROR_CANNOT_OPEN_PORT, or TCR_ERROR_SERIAL_CONFIGURATION.
        [DllImport("TCRDLL.dll")]
        public static extern int TCRGetLastError();

        //
        // Returns TCR_SUCCESS or TCR_FAIL.
        [DllImport("TCRDLL.dll")]
        public static extern int TCRStart();

        //
        // Returns TCR_SUCCESS or TCR_FAIL.
        [DllImport("TCRDLL.dll")]
        public static extern int TCRStart(String serialNumber);

        //
        // Returns TCR_STOPPED, TCR_RUNNING, or TCR_STOPPING.
        [DllImport("TCRDLL.dll")]
        public static extern int IsRunning();

        /// <summary>
        /// The same calls as the TCR class but bound to TCRDLL.dll, and the running check is named
        /// IsRunning here.
        /// </summary>
        [DllImport("TCRDLL.dll")]
        public static extern int TCRBeginSynchronizingSystemClock();

        //
        // Returns TCR_SUCCESS or TCR_FAIL.
        [DllImport("TCRDLL.dll")]
        public static extern int TCRStopSynchronizingSystemClock();

        //
        // Returns TCR_SUCCESS or TCR_FAIL.
        [DllImport("TCRDLL.dll")]
        public static extern int TCRQuery(out int dayOfYear, out int year, out int month, out int day, 
            out int hour, out int minute, out int second, out int milliseconds, out int receiverStatus, out int irigSource);

        //
        // Always returns success!
        [DllImport("TCRDLL.dll")]
        public static extern int TCRStop();

    }

}
