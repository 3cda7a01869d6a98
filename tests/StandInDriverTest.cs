using System;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

// Every test shares the stand-in driver's state and its one input file.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WPFGUI.Tests
{
    /// <summary>
    /// Base of the tests that run against the stand-in driver: points it at this run's input
    /// file, and stops the reader and removes the file after each test.
    /// </summary>
    public abstract class StandInDriverTest : IDisposable
    {
        private static readonly string _inputPath = Path.Combine(Path.GetTempPath(), "tcr-input-" + Environment.ProcessId + ".txt");

        // The driver reads the process environment, which Environment.SetEnvironmentVariable
        // does not change on Linux.
        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);

        protected StandInDriverTest()
        {
            setenv("TCR_INPUT", _inputPath, 1);
        }

        /// <summary>
        /// Writes the IRIG signal the driver decodes, as key=value lines.
        /// </summary>
        protected static void SetInput(params string[] keyValues)
        {
            File.WriteAllLines(_inputPath, keyValues);
        }

        /// <summary>
        /// Takes the signal away: the reader is detached.
        /// </summary>
        protected static void RemoveInput()
        {
            File.Delete(_inputPath);
        }

        public void Dispose()
        {
            BraneNo.TCR.TCRStop();
            RemoveInput();
        }
    }
}
