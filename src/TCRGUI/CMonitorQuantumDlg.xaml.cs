/*
 * Shows the system clock increment and adjustment, refreshed about ten times a second. A
 * background worker loops until cancelled and reports progress every 100 ms. Each report runs on
 * the UI thread, where GetSystemTimeAdjustment is read into three labels. Closing the window
 * requests cancellation, which ends the loop.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Threading;
using BraneNo;

namespace TCRGUI
{
    /// <summary>
    /// Interaction logic for CMonitorQuantumDlg.xaml
    /// </summary>
    public partial class CMonitorQuantumDlg : System.Windows.Window
    {
        readonly BackgroundWorker _uiUpdateWorker;

        public CMonitorQuantumDlg()
        {
            InitializeComponent();


            _uiUpdateWorker = new BackgroundWorker
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true,
            };
            _uiUpdateWorker.DoWork += _uiUpdateWorker_DoWork;
            _uiUpdateWorker.ProgressChanged += _uiUpdateWorker_ProgressChanged;
            
            _uiUpdateWorker.RunWorkerAsync();
        }

        void _uiUpdateWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            uint lpTimeAdjustment, lpTimeIncrement;
            bool timeAdjustmentDisabled;
            GetSystemTimeAdjustment(out lpTimeAdjustment, out lpTimeIncrement, out timeAdjustmentDisabled);
            _lblDefaultQuantum.Content = string.Format("{0,10:N0}", lpTimeIncrement);
            _lblCurrentQuantum.Content = string.Format("{0,10:N0}", lpTimeAdjustment);
            // The long cast lets the difference go negative instead of wrapping as uint arithmetic
            // would. Both values are in 100-ns units, so dividing by 10 gives microseconds: 156240
            // - 156250 = -10, shown as -1.00.
            _lblDifference.Content = string.Format("{0,10:+0.00;-0.00; 0.00}", ((long)lpTimeAdjustment - lpTimeIncrement) / 10.0);
        }

        void _uiUpdateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            while (!_uiUpdateWorker.CancellationPending)
            {
                // The percentage is ignored. The report only triggers the label refresh on the UI
                // thread.
                _uiUpdateWorker.ReportProgress(100);
                Thread.Sleep(100);
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only sets CancellationPending. The loop exits after its current sleep of up to 100
            // ms.
            _uiUpdateWorker.CancelAsync();
        }

        private void _btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        [DllImport("kernel32.dll")]
        static extern bool GetSystemTimeAdjustment(out UInt32 lpTimeAdjustment, out UInt32 lpTimeIncrement, out Boolean lpTimeAdjustmentDisabled);
    }

}
