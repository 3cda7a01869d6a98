/*
 * Holds one sample for the diagnostics graph: seconds since reset, millisecond error, and the fit
 * and quantum values captured with it.
 */
namespace TCRGUI
{
    public class CDataPoint
    {
        public CDataPoint(int sec, double err, bool fitValid, double fitSlope, double fitIntercept, int quantumAdjustment)
        {
            Second = sec;
            Error = err;
            FitValid = fitValid;
            FitSlope = fitSlope;
            FitIntercept = fitIntercept;
            QuantumAdjustment = quantumAdjustment;
        }

        public int Second { get; set; }
        public double Error { get; set; }
        /// <summary>
        /// Fit-line endpoints reuse this type with FitValid false and zero fit values.
        /// </summary>
        public bool FitValid { get; set; }
        public double FitSlope { get; set; }
        public double FitIntercept { get; set; }
        public int QuantumAdjustment { get; set; }
    }
}
