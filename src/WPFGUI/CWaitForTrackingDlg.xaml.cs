using System.Windows;
using System.ComponentModel;
using System.Threading;
using WPFGUI;
using System.Windows.Controls;

namespace WPFGUI
{
	/// <summary>
	/// Interaction logic for CWaitForTrackingDlg.xaml
	/// </summary>
	public partial class CWaitForTrackingDlg : Window
	{
        /// <summary>
        /// The tick handler compares against this text plus three dots to restart the cycle.
        /// </summary>
        private const string BASE_WAITING_MESSAGE = "Waiting for TCG to indicate tracking";
        #region Private data
        private BackgroundWorker _waitForTrackingWorker;
        #endregion

        #region Public properties

        public CMainWindow MainWindow { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// When isTCG is false the wait button is hidden, leaving only Sync Anyway and Cancel.
        /// </summary>
        public CWaitForTrackingDlg(CMainWindow mainWindow, string message, bool isTCG)
        {
            MainWindow = mainWindow;

            // Owner is set before InitializeComponent so CenterOwner places the dialog over the
            // main window.
            Owner = MainWindow;

            InitializeComponent();

            if (!isTCG)
            {
                _btnWait.Visibility = Visibility.Hidden;
            }

            Message = message;
		}

		#endregion

        #region Private Event Handlers

        /// <summary>
        /// Each click builds a new worker; the button is hidden after starting so a second worker
        /// is not launched from it.
        /// </summary>
        private void _btnWait_Click(object sender, RoutedEventArgs e)
        {
            _waitForTrackingWorker = new BackgroundWorker();
            _waitForTrackingWorker.WorkerSupportsCancellation = true;
            _waitForTrackingWorker.WorkerReportsProgress = true;
            _waitForTrackingWorker.DoWork += new DoWorkEventHandler(_waitForTrackingWorker_DoWork);
            _waitForTrackingWorker.ProgressChanged += new ProgressChangedEventHandler(_waitForTrackingWorker_ProgressChanged);

            Message = BASE_WAITING_MESSAGE;
            _txtMessage.FontSize += 1;
            _txtMessage.FontWeight = FontWeights.Bold;

            _waitForTrackingWorker.RunWorkerAsync();

            _btnWait.Visibility = Visibility.Hidden;
        }

        #endregion

        #region Private Event Handlers

        /// <summary>
        /// Runs on the UI thread. Below 100 the message grows by one dot per tick and wraps after
        /// three dots; 100 means tracking was seen and closes the dialog with a true result, unless
        /// the dialog has already closed and cancelled the wait.
        /// </summary>
        void _waitForTrackingWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage < 100)
            {
                if (Message == BASE_WAITING_MESSAGE + "...")
                {
                    Message = BASE_WAITING_MESSAGE;
                }
                else
                {
                    Message += ".";
                }
            }
            else if (!_waitForTrackingWorker.CancellationPending)
            {
                DialogResult = true;
                Close();
            }
        }

        /// <summary>
        /// Polls every 50 ms and reports a tick on every tenth pass, so the dots advance about
        /// twice a second. The first pass reports at once because count starts at 0.
        /// </summary>
        void _waitForTrackingWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            int count = 0;
            while (!MainWindow.LastTCRState.IsTCGTracking && !_waitForTrackingWorker.CancellationPending)
            {
                if (count++ % 10 == 0)
                {
                    _waitForTrackingWorker.ReportProgress(0);
                }

                Thread.Sleep(50);
            }
            // A cancelled wait sends no 100, so the dialog is not closed with a true result after
            // Cancel.
            if (!_waitForTrackingWorker.CancellationPending)
            {
                _waitForTrackingWorker.ReportProgress(100);
            }
        }

        #endregion

        /// <summary>
        /// Setting DialogResult closes the dialog, and Window_Closed stops the wait; the worker is
        /// only asked to stop and may run one more sleep.
        /// </summary>
        private void _btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void _btnSyncAnyway_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// However the dialog closes (Cancel, Sync Anyway or the window's close button), a running
        /// wait is stopped, so it reports no result to a closed dialog.
        /// </summary>
        private void Window_Closed(object sender, System.EventArgs e)
        {
            if (_waitForTrackingWorker != null)
            {
                _waitForTrackingWorker.CancelAsync();
            }
        }

        #region Properties

        public string Message
        {
            get
            {
                return _txtMessage.Text;
            }
            private set
            {
                _txtMessage.Text = value;
            }
        }

        #endregion
    }
}
