using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace TCRGUI
{
    /// <summary>
    /// This class provides the UI controls to configure the quantum fitting algorithm
    /// </summary>
    public partial class CQuantumAlgDlg : Window
    {
        /// <summary>
        /// This map links default names to the internal algorithm identifiers
        /// </summary>
        private readonly Dictionary<string, int> _algs = new Dictionary<string, int>()
        {
            {"Linear Increment", BraneNo.CTCREx.TCR_ALGORITHM_LINEAR_INCREMENT},
            {"Error-Proportional", BraneNo.CTCREx.TCR_ALGORITHM_PROPORTIONAL_ERROR},
            {"Linear Least-Squares Fit (Simple)", BraneNo.CTCREx.TCR_ALGORITHM_LINEAR_LEAST_SQUARES_FIT_1}
        };

        /// <summary>
        /// Constructor
        /// </summary>
        public CQuantumAlgDlg()
        {
            InitializeComponent();

            // The combo box holds the display names only, and Algorithm maps them back to their
            // ids through _algs.
            foreach(string key in _algs.Keys)
                _cbAlgorithm.Items.Add(key);
        }

        /// <summary>
        /// Gets/Sets the algorithm selection
        /// </summary>
        public int Algorithm
        {
            get
            {
                // A selection must exist before reading. With nothing selected, SelectedValue is
                // null and this throws; a name missing from the map throws KeyNotFoundException.
                return _algs[_cbAlgorithm.SelectedValue.ToString()];
            }
            set
            {
                // The value must be one of the ids in _algs. An unknown id makes First() throw
                // InvalidOperationException rather than clearing the selection.
                _cbAlgorithm.SelectedItem = _algs.Where(x => x.Value == value).First().Key;
            }
        }

        /// <summary>
        /// Gets/sets the value of the alpha parameter for alogorithm #0. Not applicable to other algorithms.
        /// </summary>
        public double Alpha
        {
            get
            {
                double ret;
                // TryParse writes 0 to ret when it fails, so text that cannot be parsed reads back
                // as 0, never NaN. Parsing uses the current culture.
                double.TryParse(_txtAlpha.Text, out ret);
                return ret;
            }
            set
            {
                // F2 keeps two decimals, so 1.234 is shown and read back as 1.23.
                _txtAlpha.Text = value.ToString("F2");
            }
        }

        /// <summary>
        /// Gets/sets the value of the beta parameter for alogorithm #1. Not applicable to other algorithms.
        /// </summary>
        public double Beta
        {
            get
            {
                double ret;
                double.TryParse(_txtBeta.Text, out ret);
                return ret;
            }
            set
            {
                _txtBeta.Text = value.ToString("F2");
            }
        }

        /// <summary>
        /// Gets/sets the value of the gamma parameter for alogorithm #1. Not applicable to other algorithms.
        /// </summary>
        public double Gamma
        {
            get
            {
                double ret;
                double.TryParse(_txtGamma.Text, out ret);
                return ret;
            }
            set
            {
                _txtGamma.Text = value.ToString("F2");
            }
        }

        /// <summary>
        /// Gets/sets the value of the delta parameter for alogorithm #1. Not applicable to other algorithms.
        /// </summary>
        public double Delta
        {
            get
            {
                double ret;
                double.TryParse(_txtDelta.Text, out ret);
                return ret;
            }
            set
            {
                _txtDelta.Text = value.ToString("F2");
            }
        }

        /// <summary>
        /// Gets/sets the outlier rejection threshold.
        /// </summary>
        public double OutlierRejectionThreshold
        {
            get
            {
                double ret;
                // As with the other parameters, text that cannot be parsed yields 0 here; the OK
                // handler refuses such text before it is read.
                double.TryParse(_txtOutlierRejectionThreshold.Text, out ret);
                return ret;
            }
            set
            {
                _txtOutlierRejectionThreshold.Text = value.ToString("F2");
            }
        }

        /// <summary>
        /// Handles the clicking on the OK button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _btnOK_Click(object sender, RoutedEventArgs e)
        {
            double temp;

            // Each field is checked in turn. The first failure shows its message and returns,
            // which keeps the dialog open so the user can correct it.
            if(!double.TryParse(_txtAlpha.Text, out temp))
            {
                MessageBox.Show("Alpha parameter must be a number!", "Invalid Alpha Parameter", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (!double.TryParse(_txtBeta.Text, out temp))
            {
                MessageBox.Show("Beta parameter must be a number!", "Invalid Beta Parameter", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (!double.TryParse(_txtGamma.Text, out temp))
            {
                MessageBox.Show("Gamma parameter must be a number!", "Invalid Gamma Parameter", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (!double.TryParse(_txtDelta.Text, out temp))
            {
                MessageBox.Show("Delta parameter must be a number!", "Invalid Delta Parameter", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (!double.TryParse(_txtOutlierRejectionThreshold.Text, out temp))
            {
                MessageBox.Show("Outlier rejection threshold must be a number!", "Invalid Outlier Rejection Threshold", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Setting DialogResult closes a dialog opened with ShowDialog and makes that call
            // return true.
            DialogResult = true;
        }
    }

    /// <summary>
    /// Slider that draws a percentage error scale above its track
    /// </summary>
    public class CErrorMeterLinear : Slider
    {
        protected override void OnRender(DrawingContext dc)
        {
            // The en-us culture fixes how the labels are shaped whatever the system culture is.
            // All five labels share the font and size, so their widths depend only on the text.
            FormattedText ft = new FormattedText("-100", System.Globalization.CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, new Typeface("Courier New"), 9, System.Windows.Media.Brushes.Black);

            FormattedText ft1 = new FormattedText("-50", System.Globalization.CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, new Typeface("Courier New"), 9, System.Windows.Media.Brushes.Black);

            FormattedText ft2 = new FormattedText("0", System.Globalization.CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, new Typeface("Courier New"), 9, System.Windows.Media.Brushes.Black);

            FormattedText ft3 = new FormattedText("+50", System.Globalization.CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, new Typeface("Courier New"), 9, System.Windows.Media.Brushes.Black);

            FormattedText ft4 = new FormattedText("+100", System.Globalization.CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, new Typeface("Courier New"), 9, System.Windows.Media.Brushes.Black);

            // A negative y places the scale half the control's height above its top edge, outside
            // its own bounds. The parent must leave room there.
            double y = -this.ActualHeight / 2;

            // The end labels are aligned to the edges: -100 starts at 0 and +100 ends at
            // ActualWidth.
            dc.DrawText(ft, new System.Windows.Point(0d, y));
            // The inner labels are centred on the quarter, half and three-quarter points. For a
            // width of 200, -50 is centred on 50, 0 on 100 and +50 on 150.
            dc.DrawText(ft1, new System.Windows.Point(ActualWidth * 0.25 - ft1.Width / 2, y));
            dc.DrawText(ft2, new System.Windows.Point((ActualWidth - ft2.Width) / 2, y));
            dc.DrawText(ft3, new System.Windows.Point(ActualWidth * 0.75 - ft3.Width / 2, y));
            dc.DrawText(ft4, new System.Windows.Point(ActualWidth - ft4.Width, y));
        }
    }
}
