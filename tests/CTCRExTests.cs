/*
 * Checks that ReadErrorLocationString turns each read-error location the driver reports into the
 * text the Error Graph window shows. The driver gets the location from its input file, and any
 * location outside the known set shows as "Unknown".
 */
using Xunit;

namespace WPFGUI.Tests
{
    /// <summary>
    /// The last read error as the Error Graph window shows it.
    /// </summary>
    public class CTCRExTests : StandInDriverTest
    {
        [Theory]
        [InlineData(BraneNo.CTCREx.TCR_READ_ERROR_LOCATION_NONE, "No Error")]
        [InlineData(BraneNo.CTCREx.TCR_READ_ERROR_LOCATION_SYNC_1, "Sync 1")]
        [InlineData(BraneNo.CTCREx.TCR_READ_ERROR_LOCATION_SYNC_2, "Sync 2")]
        [InlineData(BraneNo.CTCREx.TCR_READ_ERROR_LOCATION_79, "Read 79")]
        [InlineData(BraneNo.CTCREx.TCR_READ_ERROR_LOCATION_20, "Read 20")]
        [InlineData(BraneNo.CTCREx.TCR_READ_ERROR_LOCATION_1, "Read 1")]
        [InlineData(6, "Unknown")]
        public void ReadErrorLocationStringNamesTheDriversLocation(int location, string expected)
        {
            // The input is written before the property is read, so the property reflects this
            // case's location.
            SetInput("read_error=" + location);

            Assert.Equal(expected, BraneNo.CTCREx.ReadErrorLocationString);
        }
    }
}
