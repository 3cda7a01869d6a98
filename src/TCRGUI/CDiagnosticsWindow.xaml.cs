using System.IO;
using System.Threading;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.ObjectModel;
using WPFGUI;

namespace TCRGUI
{
    /// <summary>
    /// Interaction logic for CDiagnosticsWindow.xaml
    /// </summary>
    public partial class CDiagnosticsWindow : Window
    {
        #region Private Data

        /// <summary>
        /// The owning window, told when this window closes.
        /// </summary>
        private readonly CMainWindow _mainWindow;
        private BackgroundWorker _dataLogWorker;
        string _dataLogFilename;

        #endregion

        #region Public Properties
        /// <summary>
        /// Holds at most 60 points and is cleared when the reset counter returns to 0.
        /// </summary>
        public ObservableCollection<CDataPoint> ErrorPoints { get; private set; }
        /// <summary>
        /// Either empty or exactly two points, the ends of the fit line over the error points.
        /// </summary>
        public ObservableCollection<CDataPoint> FitPoints { get; private set; }
        public CTCRStateInfo LastTCRState { get; private set; }

        /// <summary>
        /// Updates the line displaying where a read error most recently occurred.
        /// </summary>
        public string ReadErrorLocation
        {
            get
            {
                return (string)_lblReadErrorLocation.Content;
            }
            set
            {
                _lblReadErrorLocation.Content = value;
            }
        }
        #endregion

        /// <summary>
        /// Updates the graph with the new best-fit line
        /// </summary>
        /// <param name="slope">Parts per million</param>
        /// <param name="intercept">Microseconds</param>
        public void SetFit(double slope, double intercept)
        {
            // Fixed four decimals, e.g. 0.12345 shows as 0.1235.
            _lblFitSlope.Content = slope.ToString("F4");

            FitPoints.Clear();

            // First and Last throw on an empty collection; NewTCRState adds a point before calling
            // this, so ErrorPoints is not empty there.
            if (_cbDisplayFit.IsChecked.Value)
            {
                int first = ErrorPoints.First().Second;
                int last = ErrorPoints.Last().Second;

                // The line is evaluated at the first and last plotted seconds, e.g. slope 0.5,
                // intercept 2, seconds 10 and 69 give 7 and 36.5.
                FitPoints.Add(new CDataPoint(first, slope * first + intercept, false, 0, 0, 0));
                FitPoints.Add(new CDataPoint(last, slope * last + intercept, false, 0, 0, 0));
            }
        }

        /// <summary>
        /// Draws ErrorPoints and FitPoints as two lines, both scaled to the graph over the ranges
        /// of all their points.
        /// </summary>
        private void DrawGraph()
        {
            var all = ErrorPoints.Concat(FitPoints).ToList();
            if (all.Count == 0)
            {
                _plErrorPoints.Points = new PointCollection();
                _plFitPoints.Points = new PointCollection();
                return;
            }

            double minSecond = all.Min(p => p.Second);
            double maxError = all.Max(p => p.Error);
            // A range of zero, as with one point or a flat line, is drawn as a range of 1.
            double secondRange = Math.Max(all.Max(p => p.Second) - minSecond, 1);
            double errorRange = maxError - all.Min(p => p.Error);
            errorRange = errorRange > 0 ? errorRange : 1;

            // Later seconds to the right, larger errors to the top.
            Func<CDataPoint, Point> scale = p => new Point(
                (p.Second - minSecond) / secondRange * _cnvGraph.Width,
                (maxError - p.Error) / errorRange * _cnvGraph.Height);
            _plErrorPoints.Points = new PointCollection(ErrorPoints.Select(scale));
            _plFitPoints.Points = new PointCollection(FitPoints.Select(scale));
        }

        /// <summary>
        /// Clears the graph of the best-fit line and resets the slope line
        /// </summary>
        public void ClearFit()
        {
            _lblFitSlope.Content = "calculating...";
            FitPoints.Clear();
        }

        #region Construction
        /// <summary>
        /// DataContext is set to this window so the XAML can bind to ErrorPoints and FitPoints.
        /// </summary>
        public CDiagnosticsWindow(CMainWindow mainWindow)
        {
            _mainWindow = mainWindow;

            LastTCRState = null;
            ErrorPoints = new ObservableCollection<CDataPoint>();
            FitPoints = new ObservableCollection<CDataPoint>();

            InitializeComponent();

            ErrorPoints.CollectionChanged += (sender, e) => DrawGraph();
            FitPoints.CollectionChanged += (sender, e) => DrawGraph();

            DataContext = this;
        }
        #endregion

        #region Window events

        /// <summary>
        /// Closing stops any running log worker so the file is flushed and closed.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            _mainWindow.ErrorGraphClosed();

            CMainWindow.CancelWorker(_dataLogWorker);
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Called when there's a new TCR state to display.
        /// </summary>
        /// <param name="lastTCRState"></param>
        public void NewTCRState(CTCRStateInfo lastTCRState, int outliersDiscarded)
        {
            _lblOutliersDiscarded.Content = outliersDiscarded;
            LastTCRState = lastTCRState;

            if (lastTCRState != null)
            {
                double error = lastTCRState.MillisecondError;
                // Errors outside ±86,400,000 ms, one day, and NaN are dropped before plotting;
                // infinities and the double extremes fail this test too.
                if (!(error > -86400000 && error < 86400000))
                {
                    return;
                }
                
                // Record this data point
                CDataPoint newDataPoint = new CDataPoint(
                    lastTCRState.SecondsSinceReset,
                    lastTCRState.MillisecondError,
                    !lastTCRState.FitCalibrating,
                    lastTCRState.FitSlope,
                    lastTCRState.FitIntercept,
                    lastTCRState.QuantumDelta);

                // A zero second means the clock was just set, so the old series no longer shares a
                // time base.
                if (newDataPoint.Second == 0)
                {
                    ErrorPoints.Clear();
                }
                ErrorPoints.Add(newDataPoint);

                // Only one point is added per call, so removing one keeps the series at 60.
                if (ErrorPoints.Count > 60)
                {
                    ErrorPoints.RemoveAt(0);
                }

                if (newDataPoint.FitValid)
                {
                    SetFit(newDataPoint.FitSlope, newDataPoint.FitIntercept);
                }
                else
                {
                    ClearFit();
                }

                _lblClockSetCount.Content = lastTCRState.ClockSetCount.ToString();
                _lblQuantumDelta.Content = lastTCRState.QuantumDelta.ToString();
                _lblDeltaAccumulator.Content = lastTCRState.DeltaAccumulator.ToString();

                if (lastTCRState.IsSychronized)
                {
                    string errString = lastTCRState.ErrorUndefined ? "N/A" : lastTCRState.MillisecondError.ToString("N1");

                    _lblPerformance.Content = string.Format("{0}: err={1}, drift={2:F3}", lastTCRState.SecondsSinceReset,
                        errString, lastTCRState.FitSlope);
                }
                else
                {
                    string errString = lastTCRState.ErrorUndefined ? "N/A" : lastTCRState.MillisecondError.ToString("N1");

                    _lblPerformance.Content = string.Format("{0}: Millisecond error: {1}.", lastTCRState.SecondsSinceReset,
                        errString);
                }
            }
        }

        #endregion

        private void _btnSavePerformanceData_Click(object sender, RoutedEventArgs e)
        {
            // Click handlers run on the UI thread, so this lock does not guard against the worker
            // thread.
            lock (_btnSavePerformanceData)
            {
                // The button caption doubles as the logging state, so the two caption strings must
                // match the ones set below.
                if ((string)_btnSavePerformanceData.Content == "Save Performance Data...")
                {
                    var dlg = new Microsoft.Win32.SaveFileDialog
                    {
                        Filter = "Text File (*.txt)|*.txt",
                    };

                    // ShowDialog returns a nullable bool; Value is false when the dialog is
                    // cancelled.
                    if (dlg.ShowDialog().Value)
                    {
                        _dataLogFilename = dlg.FileName;
                        _dataLogWorker = new BackgroundWorker();
                        _dataLogWorker.WorkerSupportsCancellation = true;
                        _dataLogWorker.WorkerReportsProgress = true;
                        _dataLogWorker.DoWork += new DoWorkEventHandler(_dataLogWorker_DoWork);
                        _dataLogWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_dataLogWorker_RunWorkerCompleted);

                        _dataLogWorker.RunWorkerAsync();

                        _btnSavePerformanceData.Content = "Stop Saving Data";
                    }
                }
                else
                {
                    _dataLogWorker.CancelAsync();
                    _btnSavePerformanceData.Content = "Save Performance Data...";
                }
            }
        }

        /// <summary>
        /// Runs on a worker thread and reads LastTCRState, which the UI thread replaces, once per
        /// row. One tab-separated row per second, headed by a quoted header row. It stops when its
        /// own worker is cancelled, not the one that a later start put in _dataLogWorker.
        /// </summary>
        private void _dataLogWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var worker = (BackgroundWorker)sender;
            using (StreamWriter writer = new StreamWriter(_dataLogFilename))
            {
                string[] columns = new []
                {
                    "Seconds Since Clock Set",
                    "Millisecond Error",
                    "Fit Error",
                    "Fit Sec",
                    "Fit Slope",
                    "Fit Intercept",
                    "Clock Set Count",
                    "Quantum Delta",
                };


                writer.WriteLine("\"" + String.Join("\"\t\"", columns) + "\"");

                while (!worker.CancellationPending)
                {
                    var state = LastTCRState;
                    if (state == null)
                    {
                        // An empty line keeps one row per second while no state has arrived.
                        writer.WriteLine();
                    }
                    else
                    {
                        writer.WriteLine("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}", state.SecondsSinceReset,
                            state.MillisecondError, state.FitError, state.FitSec, state.FitSlope,
                            state.FitIntercept, state.ClockSetCount, state.QuantumDelta);
                    }
                    Thread.Sleep(1000);
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread. A file that cannot be opened or written is reported, and the
        /// button goes back to its start caption if that log is still the current one.
        /// </summary>
        private void _dataLogWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                return;
            }

            MessageBox.Show("Unable to save performance data: " + e.Error.Message, "Save Performance Data", MessageBoxButton.OK, MessageBoxImage.Error);
            if (sender == _dataLogWorker)
            {
                _btnSavePerformanceData.Content = "Save Performance Data...";
            }
        }
    }
}
