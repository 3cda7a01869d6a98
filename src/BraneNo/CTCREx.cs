using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace BraneNo
{
    // 
    // CTCREx contains all of the static extensions to CTCR and the constants that
    // are generated from BraneNoCommon and the VDATATCR_API.
    //
    // Most CTCR features are not exposed here, just the extended features that are
    // needed to do things like retrieval and modification of internal timing control
    // parameters.
    //
    public class CTCREx
    {
        /// <summary>
        /// Every member is static, so an instance carries no state. The constructor exists only so
        /// the type can be created.
        /// </summary>
        public CTCREx()
        {
        }

#region Constants

        /// <summary>
        /// Values passed to TCRSetAlgorithm and returned by TCRGetAlgorithm. They must match the
        /// driver's numbering, because they cross the native boundary as plain ints with no
        /// checking on this side.
        /// </summary>
        public const int TCR_ALGORITHM_LINEAR_INCREMENT = 0;                // /* linear increment */
        public const int TCR_ALGORITHM_PROPORTIONAL_ERROR = 1;              // /* proportional error step */
        public const int TCR_ALGORITHM_LINEAR_LEAST_SQUARES_FIT_1 = 2;      // /* linear least squares fit */


        /// <summary>
        /// These codes are what TCRReadErrorLocation writes into its out parameter. They must match
        /// the driver's numbering exactly, because the switch in ReadErrorLocationString compares
        /// against them directly. NONE (0) means the last read had no error.
        /// </summary>
        public const int TCR_READ_ERROR_LOCATION_NONE = 0;
        public const int TCR_READ_ERROR_LOCATION_SYNC_1 = 1;
        public const int TCR_READ_ERROR_LOCATION_SYNC_2 = 2;
        public const int TCR_READ_ERROR_LOCATION_79 = 3;
        public const int TCR_READ_ERROR_LOCATION_20 = 4;
        public const int TCR_READ_ERROR_LOCATION_1 = 5;

#endregion // Constants

#region Perf extensions

        //
        // Query the TCR for its performance statistics.
        //     millisecondError   - The minimum error from the TCR clock (in ms) since the 
        //                          last time TCRInitializeStatistics was called.
        //     outlierDiscarded   - The number of samples that were discarded due to being
        //                          outside of the accpetance window since the last time
        //                          TCRInitializeStatistics was called.
        //

        [DllImport("BraneNoTCR.dll")]
        public static extern int TCRQueryPerformance(out double millisecondError, out int outlierDiscarded);

        //
        // Queries the TCR fit of the current performance condition.
        //     calibrating        - Is the TCR in calibration mode, initial calibration has not
        //                          completed.
        //     sec                - The fit origin in seconds
        //     slope              - The numerator of the fit slope, must be divided by 100
        //     intercept          - The fit intercept
        //     fitError           - The standard error of the fit
        //
        [DllImport("BraneNoTCR.dll")]
        public static extern int TCRQueryFit(out bool calibrating, out System.UInt64 sec, out double slope, out double intercept, out double fitError);

        //
        // Gets the number of interrupts since initialization.
        //
        [DllImport("BraneNoTCR.dll")]
        public static extern int TCRQueryClockSetCount(out int clockSetCount);

        //
        // Gets the value of the fine adjustment which is the QUANTUM_ADJUST value that
        // is applied to the stock QUANTUM_DEFAULT value used by Windows.
        //
        [DllImport("BraneNoTCR.dll")]
        public static extern int TCRQueryQuantumDelta(out int quantumDelta);


        //
        //  This function gets the outlier rejection threshold that the
        //  TCR is using.
        //
        [DllImport("BraneNoTCR.dll")]
        public static extern int TCRGetOutlierRejectionThreshold(out double outlierRejectionThreshold);

        //
        // This function sets the outlier rejection threshold. Samples that
        // fall outside this window of acceptance (-threshold/2, threshold/2)
        // will be discarded. The effect of this is that the true mean value
        // of the IRIG code by definition will be centered in this range.
        // The particular value may not be appropriate for all uses of the
        // TCR. In order to adjust the window (making it arbitrarily tighter)
        // please call this function at anytime to reduce the value.
        //
        [DllImport("BraneNoTCR.dll")]
        public static extern int TCRSetOutlierRejectionThreshold(double outlierRejectionThreshold);

        //
        // This function exposes direct control over the init sequence of the TCR driver.
        // It lets the caller choose whether the IRIG signal is decoded as a vendor
        // specific code, as a generic IRIG code, or auto detected.
        //
        [DllImport("BraneNoTCR.dll")]
        public static extern int TCRForceGenericIRIG(int forceGenericIRIG);

        //
        // this function tells you where and if the last read was in error
        //
        [DllImport("BraneNoTCR.dll")]
        public static extern int TCRReadErrorLocation(out int readErrorLocation);

        //
        // Sets the TCR algorithm used to compute OS timing controls
        //

        [DllImport("BraneNoTCR.dll")]
        public static extern int TCRSetAlgorithm(int alg);

        //
        // Gets the TCR algorithm being used for OS timing controls
        //

        [DllImport("BraneNoTCR.dll")]
        public static extern int TCRGetAlgorithm(out int alg);


        //
        // This function sets the algorithm parameters of the TCR
        //
        [DllImport("BraneNoTCR.dll")]
        public static extern int TCRSetAlgorithmParameters(double alpha, double beta, double gamma, double delta);

        //
        // This function gets algorithms parameters from the TCR
        //
        [DllImport("BraneNoTCR.dll")]
        public static extern int TCRGetAlgorithmParameters(out double alpha, out double beta, out double gamma, out double delta);

        //
        // This function gets the delta accumulator of the TCR in ms
        //
        [DllImport("BraneNoTCR.dll")]
        public static extern int TCRGetDeltaAccumulator(out int deltaAccumulator);

#endregion // Perf extensions

#region Utilities

        /// <summary>
        /// Each read calls into the driver, so two reads in a row can return different text if a
        /// new read has finished in between. The driver's status return is not checked here, so
        /// this shows whatever location value comes back.
        /// </summary>
        public static string ReadErrorLocationString
        {
            get
            {
                int readErrorLocation;
                TCRReadErrorLocation(out readErrorLocation);

                // Driver values outside the six known locations fall to "Unknown" rather than
                // throwing, so a newer driver code still gives a display string.
                switch (readErrorLocation)
                {
                    // The cases use the TCR_READ_ERROR_LOCATION constants, so any change to their
                    // values has to stay in step with the switch labels.
                    case TCR_READ_ERROR_LOCATION_NONE:
                        return "No Error";
                    case TCR_READ_ERROR_LOCATION_SYNC_1:
                        return "Sync 1";
                    case TCR_READ_ERROR_LOCATION_SYNC_2:
                        return "Sync 2";
                    case TCR_READ_ERROR_LOCATION_79:
                        return "Read 79";
                    case TCR_READ_ERROR_LOCATION_20:
                        return "Read 20";
                    case TCR_READ_ERROR_LOCATION_1:
                        return "Read 1";
                    default:
                        return "Unknown";
                }
                
            }
        }

#endregion  // Utilities
    }
}
