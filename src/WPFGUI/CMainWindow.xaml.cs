namespace WPFGUI
{
	using System.Windows;
	using System;
	using System.Windows.Threading;
	using System.ComponentModel;
	using System.Windows.Controls.Primitives;
	using System.Windows.Shapes;
	using System.Reflection;
	using System.Collections.Generic;
	using System.Linq;
	using TCRGUI;

	/// <summary>
	/// Interaction logic for CMainWindow.xaml
	/// </summary>
	public partial class CMainWindow : Window
	{
		public CTCRStateInfo LastTCRState { get; private set; }

		public static string GetTCRVersionString()
		{
			var assVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

			return string.Format("v{0}.{1}.{2}", assVersion.Major, assVersion.Minor, assVersion.Build);
		}

		/// <summary>
		/// The keys are the names shown in the combo box, in enumeration order. The values are
		/// composite format strings applied to the displayed DateTime.
		/// </summary>
		private readonly Dictionary<string, string> _dateTimeFormats = new Dictionary<string, string>
		{
			{ "YYYY-MM-DD (ISO 8601)", "{0:yyyy}-{0:MM}-{0:dd}" },
			{ "MM/DD/YY", "{0:MM}/{0:dd}/{0:yy}" },
			{ "DD/MM/YY", "{0:dd}/{0:MM}/{0:yy}" },
			{ "Mon, DD Jan YYYY", "{0:ddd}, {0:dd} {0:MMM} {0:yyyy}" },
			{ "Monday, DD January YYYY", "{0:dddd}, {0:dd} {0:MMMM} {0:yyyy}" }
		};

		public CMainWindow()
		{
			InitializeComponent();

			foreach (string f in _dateTimeFormats.Keys)
			{
				_cbTimeFormat.Items.Add(f);
			}
			_cbTimeFormat.SelectedIndex = 0;

			// Update UI in background
			_uiUpdateWorker = new BackgroundWorker
			{
				WorkerReportsProgress = true,
				WorkerSupportsCancellation = true
			};

			_uiUpdateWorker.DoWork += UpdateUI;
			_uiUpdateWorker.ProgressChanged += UpdateUIChanged;
			_uiUpdateWorker.RunWorkerAsync();

			_diagnosticsWindowWorker = new BackgroundWorker
			{
				WorkerReportsProgress = true,
				WorkerSupportsCancellation = true
			};

			_diagnosticsWindowWorker.DoWork += DiagnosticsWindowWorkerDoWork;
			_diagnosticsWindowWorker.ProgressChanged += DiagnosticsWindowWorkerProgressChanged;
			_diagnosticsWindowWorker.RunWorkerAsync();

			// This range is the same one the error value is clamped to in UpdateUIChanged.
			_errorDisplay.Minimum = -10.0;
			_errorDisplay.Maximum = 10.0;
			_errorDisplay.TickFrequency = 1.0;
			

			// Check if "DeveloperMode" property is in Application.Current.Properties
			if (Application.Current.Properties.Contains("DeveloperMode"))
			{
				// If so, check what its value is, show developer options if true.
				if ((bool)Application.Current.Properties["DeveloperMode"])
				{
					_mainMenu.Visibility = Visibility.Visible;
				}
			}

			// Clear last IRIG available time so we don't think IRIG is available.
			LastIRIGAvailableAt = DateTime.MinValue;

			// Set year based on current time
			_txtGenericIrigYear.Text = DateTime.UtcNow.Year.ToString();

			LastTCRState = new CTCRStateInfo();
			DisplayTime();

			int genericIRIGYearOption;
			int year;
			BraneNo.TCR.TCRGetGenericIRIGOptions(out genericIRIGYearOption, out year);

			// The options match the TCRSetGenericIRIGOptions calls in the radio handlers.
			// Any other value leaves no button checked. Setting IsChecked fires those Checked
			// handlers, which write the option straight back.
			switch (genericIRIGYearOption)
			{
				case BraneNo.TCR.TCR_GENERIC_IRIG_USES_PC_CLOCK_YEAR:
					_rbGenericIRIGUsesPCClockYear.IsChecked = true;
					break;
				case BraneNo.TCR.TCR_GENERIC_IRIG_CONTAINS_YEAR:
					_rbGenericIRIGContainsYear.IsChecked = true;
					break;
				case BraneNo.TCR.TCR_GENERIC_IRIG_USES_FIXED_YEAR:
					_rbGenericIRIGUsesFixedYear.IsChecked = true;
					_txtGenericIrigYear.Text = year.ToString();
					break;
			}
			// The title is replaced after construction and includes the Major.Minor.Build assembly
			// version, for example "v1.2.3".
			Title = "V-data Timecode Reader (TCR) " + GetTCRVersionString();
		}

		private void DiagnosticsWindowWorkerProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			if (_diagnosticsWindow == null)
			{
				return;
			}

			_diagnosticsWindow.NewTCRState(LastTCRState, OutliersDiscarded);
		}

		private void DiagnosticsWindowWorkerDoWork(object sender, DoWorkEventArgs e)
		{
			while (!_diagnosticsWindowWorker.CancellationPending)
			{
				// The diagnostics window is refreshed once per second with the latest state,
				// independently of the 50 ms UI poll.
				_diagnosticsWindowWorker.ReportProgress(100);
				System.Threading.Thread.Sleep(1000);
			}
		}

		// The needle is a part of the thumb's template, which itself is a part of the meter's template.
		private Shape Needle
		{
			get
			{
				// Either template part can be missing before the templates are applied, so this
				// may return null. SetNeedleColor then does nothing.
				var thumb = _errorDisplay.Template.FindName("PART_Thumb", _errorDisplay) as Thumb;
				return thumb?.Template.FindName("PART_Needle", thumb) as Shape;
			}
		}

		// Helper function that changes the color of the needle.
		private void SetNeedleColor(System.Windows.Media.Color c)
		{
			var ns = Needle;
			if(ns != null)
				ns.Fill = new System.Windows.Media.SolidColorBrush(c);
		}


		public bool HistoryOfTracking { get; private set; }
		public bool ErrorTrippedUpperThreshold { get; private set; }

		private void UpdateUIChanged(object sender, ProgressChangedEventArgs e)
		{
			LastTCRState = (CTCRStateInfo)e.UserState;
			DisplayTime();
			if (LastTCRState == null)
			{
				return;
			}

			// The day of year is zero-padded to three digits, for example 7 becomes "007".
			_lblDOY.Content = LastTCRState.IRIGSource == BraneNo.TCR.TCR_IRIG_SOURCE_NONE ? "N/A" : LastTCRState.DayOfYear.ToString("D03");

			_lblTimeSource.Content = LastTCRState.IRIGSourceString;
			_lblReceiverStatus.Content = LastTCRState.ReceiverStatusString;

			if (LastTCRState.IRIGSource != BraneNo.TCR.TCR_IRIG_SOURCE_NONE)
			{
				double millisecondError = LastTCRState.MillisecondError;
				double absMillisecondError = Math.Abs(millisecondError);

				// The meter has hysteresis. Within ±10 ms the needle is green and any latched
				// seconds mode is cleared. Beyond 100 ms the meter switches to seconds mode and
				// stays there until the error comes back within 10 ms. Between 10 and 100 ms
				// without the latch, the label stays in milliseconds and the needle is clamped.
				// For example, at 150 ms the meter latches, and a later 50 ms reading still shows
				// seconds.
				if (absMillisecondError <= 10.0)
				{
					if (!LastTCRState.ErrorUndefined)
					{
						_lblError.Content = "Error (milliseconds):";
						SetNeedleColor(System.Windows.Media.Colors.DarkGreen);
						ErrorTrippedUpperThreshold = false;
					}
				}
				else if (ErrorTrippedUpperThreshold || (absMillisecondError > 100.0))
				{
					// In seconds mode the same variable holds seconds since the receiver's last
					// time, not milliseconds. For example, 3.2 s gives 3.2, and anything past 10 s
					// is clamped below.
					millisecondError = (DateTime.UtcNow - LastTCRState.TimeAtUpdate).TotalSeconds;
					_lblError.Content = "Error (seconds):";
					SetNeedleColor(System.Windows.Media.Colors.Red);
					ErrorTrippedUpperThreshold = true;
				}
				else
				{
					_lblError.Content = "Error (milliseconds):";
				}

				// Clamp to the meter's range, set to -10..10 in the constructor. Out-of-range
				// values pin the needle at the end stop.
				if (millisecondError > 10.0)
				{
					millisecondError = 10.0;
				}
				if (millisecondError < -10.0)
				{
					millisecondError = -10.0;
				}

				_errorDisplay.Value = millisecondError;
			}

			// The plot window needs IsTCGTracking, but The IsTCGTracking will be false as soon as we lose GPS
			// lock. HistoryOfTracking keeps track of this so that we know whether a sync immediately after loss
			// of signal would be fine, or really far off.
			if (LastTCRState.IsTCGTracking)
			{
				HistoryOfTracking = true;
			}
			else if (!LastTCRState.IsTCG)
			{
				HistoryOfTracking = false;
			}

			// Cancel synchronization if IRIG signal is lost, just to make it evident, instead of risking a leap
			// second or something going undetected.
			if (SyncEngaged && !(LastTCRState.IsSychronized))
			{
				SyncEngaged = false;
				_cbUpdateSystemClock.IsChecked = false;
				MessageBox.Show("PC clock synchronization has been canceled due to loss of signal.", "PC Clock Synchornization Canceled", MessageBoxButton.OK, MessageBoxImage.Information);
			}

			// Are we still sure that IRIG is available?
			if (LastTCRState.IRIGSource != BraneNo.TCR.TCR_IRIG_SOURCE_NONE)
			{
				// Update timestamp and assert that IRIG is available.
				LastIRIGAvailableAt = DateTime.Now;
				IRIGAvailable = true;
			}

			// If it's been more than five seconds and we haven't received a signal, then IRIG is no longer available.
			if ((DateTime.Now - LastIRIGAvailableAt) > TimeSpan.FromSeconds(5.0))
			{
				IRIGAvailable = false;
			}


			if (_diagnosticsWindow != null)
			{
				_diagnosticsWindow.ReadErrorLocation = BraneNo.CTCREx.ReadErrorLocationString;
			}
		}

		private bool _irigAvailable;

		public bool IRIGAvailable
		{
			get { return _irigAvailable; }
			set
			{
				_irigAvailable = value;
				// Losing IRIG zeroes the needle and turns it red, whatever the last error was.
				if (!value)
				{
					// Clear error label and value.
					_errorDisplay.Value = 0.0;
					_lblError.Content = "Error (seconds)";
					SetNeedleColor(System.Windows.Media.Colors.Red);
				}
			}
		}

		public DateTime LastIRIGAvailableAt { get; private set; }

		public bool SyncEngaged { get; private set; }

		public Int32 OutliersDiscarded { get; set; }

		private void UpdateUI(object sender, DoWorkEventArgs e)
		{
			while (!_uiUpdateWorker.CancellationPending)
			{
				var newState = new CTCRStateInfo();

				try
				{
					newState.Update();

					if (BraneNo.TCR.TCRIsRunning() == BraneNo.TCR.TCR_RUNNING)
					{
						// This reads the flag of the state last shown on the UI thread, not
						// newState, which has not been reported yet.
						if (LastTCRState.OutlierDiscarded)
						{
							OutliersDiscarded++;
						}
					}
					// Restart TCR if not currently running, unless the window is closing and has
					// stopped it.
					else if (!_uiUpdateWorker.CancellationPending && BraneNo.TCR.TCRStart() == BraneNo.TCR.TCR_SUCCESS)
					{
						// When TCRStart succeeds, the state is read again so the reported
						// snapshot reflects the restarted reader.
						newState.Update();
					}
				}
				catch (Exception)
				{
					// This runs on the worker thread, so Yes hands the shutdown to the UI thread.
					// Answering No leaves the loop running, and the next poll retries.
					if (MessageBox.Show("Critical failure reading TCR.  Do you want to exit TCR?", "TCR Failure", MessageBoxButton.YesNo, MessageBoxImage.Hand) == MessageBoxResult.Yes)
					{
						Dispatcher.Invoke(() => Application.Current.Shutdown());
					}
				}

				// Hand the new state to the UI thread.
				_uiUpdateWorker.ReportProgress(0, newState);

				// Sleep so we don't eat the CPU my friends.
				System.Threading.Thread.Sleep(50);
			}
		}

		private void WaitForSync(TimeSpan giveUp)
		{
			DateTime t = DateTime.Now;

			// This spins on the calling thread with Sleep(0), which only yields. The caller passes
			// a 20 ms limit, so the UI is held for at most about that long.
			while ((BraneNo.TCR.TCRIsSystemClockSychronized() == 0) && (DateTime.Now < (t + giveUp)))
			{
				System.Threading.Thread.Sleep(0);
			}
		}

		private readonly BackgroundWorker _uiUpdateWorker;
		private readonly BackgroundWorker _diagnosticsWindowWorker;

		private void _cbUpdateSystemClock_Checked(object sender, RoutedEventArgs e)
		{
			// Cannot update the system clock without an IRIG signal or without memory of tracking.
			if ((LastTCRState == null) || (LastTCRState.IRIGSource == BraneNo.TCR.TCR_IRIG_SOURCE_NONE))
			{
				MessageBox.Show("There must be an IRIG source to enable PC clock synchronization.", "Cannot Sync PC Clock", MessageBoxButton.OK, MessageBoxImage.Warning);
				_cbUpdateSystemClock.IsChecked = false;
				return;
			}

			// Warn user if there is no memory of tracking, and IRIG time is significantly different than PC time.
			// This warning is intended to make a user aware that TCR isn't certain that its IRIG time is right.
			string msg = null;
			if (!HistoryOfTracking)
			{
				// Duration makes the difference absolute, so the IRIG time being ahead or behind
				// warns the same way.
				TimeSpan timeDiff = (LastTCRState.TimeAtUpdate - DateTime.UtcNow).Duration();

				string diffSignificance = null;

				// The thresholds are checked largest first, so the message names the biggest span
				// exceeded. A difference of a minute or less produces no warning.
				if (timeDiff > (TimeSpan.FromDays(365.0)))
				{
					diffSignificance = "more than a year";
				}
				else if (timeDiff > TimeSpan.FromDays(27.55))
				{
					diffSignificance = "more than a month";
				}
				else if (timeDiff > TimeSpan.FromDays(1.0))
				{
					diffSignificance = "more than a day";
				}
				else if (timeDiff > TimeSpan.FromHours(1.0))
				{
					diffSignificance = "more than an hour";
				}
				else if (timeDiff > TimeSpan.FromMinutes(1.0))
				{
					diffSignificance = "more than a minute";
				}

				if (diffSignificance != null)
				{
					msg = "There is no history of GPS tracking, and IRIG time is different from PC clock by " + diffSignificance + ".  How would you like to proceed?";
				}
			}

			// Display warning message if necessary and continue based on user input.
			if (msg != null)
			{
				CWaitForTrackingDlg syncdlg = new CWaitForTrackingDlg(this, msg, LastTCRState.IsTCG);

				// ShowDialog returns a nullable bool. Anything but true unchecks the box and skips
				// synchronization.
				if (!syncdlg.ShowDialog().Value)
				{
					_cbUpdateSystemClock.IsChecked = false;
					return;
				}
			}

			// Synchronize PC clock.
			BraneNo.TCR.TCRSynchronizeWhenTracking(0);

			// A failure is treated as being unable to set the clock, so the box is unchecked
			// and the user is told to run elevated.
			if (BraneNo.TCR.TCRBeginSynchronizingSystemClock() == BraneNo.TCR.TCR_FAIL)
			{
				MessageBox.Show("Error: unable to set system clock.  Make sure you are running TCR as administrator (right-click and select \"Run as administrator\").", "Update System Clock", MessageBoxButton.OK, MessageBoxImage.Error);
				_cbUpdateSystemClock.IsChecked = false;
				return;
			}

			// This line blocks the UI until BraneNo.TCR.TCRIsSystemClockSychronized() reports synchronization
			// or a timeout hits.
			WaitForSync(TimeSpan.FromMilliseconds(20.0));

			// Check if synchronization is successful and notify.
			if (BraneNo.TCR.TCRIsSystemClockSychronized() == 0)
			{
				MessageBox.Show("Clock synchronization unsuccessfull.  Please try again.", "Update System Clock", MessageBoxButton.OK, MessageBoxImage.Error);
				_cbUpdateSystemClock.IsChecked = false;
				return;
			}

			// SyncEngaged is set only after confirmed synchronization. UpdateUIChanged clears it
			// again when the state stops reporting synchronized.
			SyncEngaged = true;
		}

		private void _cbUpdateSystemClock_Unchecked(object sender, RoutedEventArgs e)
		{
			BraneNo.TCR.TCRStopSynchronizingSystemClock();
			SyncEngaged = false;
		}

		public static void CancelWorker(BackgroundWorker bw)
		{
			// CancelAsync only sets CancellationPending. The UI loop exits within about 50 ms, and
			// the diagnostics loop within about one second.
			if (bw != null && bw.IsBusy && bw.WorkerSupportsCancellation)
			{
				bw.CancelAsync();
			}
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			CancelWorker(_uiUpdateWorker);
			CancelWorker(_diagnosticsWindowWorker);
			// The workers are only asked to stop here, so one may still be polling when TCRStop
			// runs; the UI worker sees the request and does not start the reader again.
			BraneNo.TCR.TCRStop();
		}

		private void ResizeTimeDisplay()
		{
			if ((_lblTime == null) || (_lblTime.Content == null))
			{
				return;
			}

			string currentValue = _lblTime.Content as string;
			// The placeholder text is replaced by a same-style UTC sample, so the first sizing
			// matches a real time string's length.
			if (currentValue == "Initializing...")
			{
				currentValue = DateTime.UtcNow.ToString("u");
			}

			// Resize
			if ((_lblTime.ActualWidth <= 0.0) || Double.IsNaN(_lblTime.ActualWidth) || string.IsNullOrEmpty(currentValue))
			{
				return;
			}

			// The font size scales with label width per character. For example, 600 px and 30
			// characters give 600 × 1.5 / 30 = 30.
			double newSize = (_lblTime.ActualWidth * 1.5) / currentValue.Length;

			// A zero, NaN or infinite size would be rejected or break layout, so the current size
			// is kept.
			if (Double.IsNaN(newSize) || Double.IsInfinity(newSize) || Math.Abs(newSize) < Double.Epsilon)
			{
				return;
			}

			_lblTime.FontSize = newSize;
		}

		private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			ResizeTimeDisplay();
		}

		/// <summary>
		/// Method to handle display logic.
		/// </summary>
		private void DisplayTime()
		{
			if ((_lblTime == null) || (LastTCRState == null))
			{
				return;
			}

			// The length is taken before updating, because resizing is done only when the text
			// length changes.
			int oldLength = ((_lblTime.Content as string) ?? string.Empty).Length;

			DateTime t = _rbTimeFormatLocal.IsChecked.Value ? LastTCRState.TimeAtUpdate.ToLocalTime() : LastTCRState.TimeAtUpdate;

			string selectedMajorFormat = (string)_cbTimeFormat.SelectedValue;
			// A null selection falls back to the first entry in the dictionary's enumeration.
			string majorDateFormat = (selectedMajorFormat == null) ? _dateTimeFormats.FirstOrDefault().Value : _dateTimeFormats[selectedMajorFormat];

			// The composite formats all take the DateTime as argument {0}. For example, 12 hour
			// gives " 03:04:05 PM" and 24 hour gives " 15:04:05".
			string newText = String.Format(majorDateFormat, t) + (_rb12Hour.IsChecked.Value ? String.Format(" {0:hh}:{0:mm}:{0:ss} {0:tt}", t) : String.Format(" {0:HH}:{0:mm}:{0:ss}", t));

			// UTC ends in " Z". Local shows the offset, for example " -05:00".
			newText += _rbTimeFormatUTC.IsChecked.Value ? " Z" : String.Format(" {0:zzz}", t);

			_lblTime.Content = newText;

			// When changing format (i.e., from local to UTC), the width may stay unchanged. This seems to easiest trigger a window redo that
			// forces the time to be properly displayed w.r.t. its width.
			_lblTime.InvalidateVisual();

			if (newText.Length != oldLength)
			{
				ResizeTimeDisplay();
			}
		}

		private void _rbTimeFormatUTC_Checked(object sender, RoutedEventArgs e)
		{
			DisplayTime();
		}

		private void _rbTimeFormatLocal_Checked(object sender, RoutedEventArgs e)
		{
			DisplayTime();
		}

		private void _rb24Hour_Checked(object sender, RoutedEventArgs e)
		{
			DisplayTime();
		}

		private void _rb12Hour_Checked(object sender, RoutedEventArgs e)
		{
			DisplayTime();
		}

		private void _cbTimeFormat_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			DisplayTime();
		}

		private void _btnExit_Click(object sender, RoutedEventArgs e)
		{
			Application.Current.Shutdown();
		}

		private CDiagnosticsWindow _diagnosticsWindow;

		public void ErrorGraphClosed()
		{
			_diagnosticsWindow = null;
		}

		private void Developer_ErrorGraph_Click(object sender, RoutedEventArgs e)
		{
			if (_diagnosticsWindow == null)
			{
				_diagnosticsWindow = new CDiagnosticsWindow(this);
			}
			_diagnosticsWindow.Show();
		}

		private void Developer_ChooseAlgorithm_Click(object sender, RoutedEventArgs e)
		{
			CQuantumAlgDlg algDlg = new CQuantumAlgDlg();

			int alg;
			BraneNo.CTCREx.TCRGetAlgorithm(out alg);

			double a;
			double b;
			double c;
			double d;
			BraneNo.CTCREx.TCRGetAlgorithmParameters(out a, out b, out c, out d);

			double outlierThreshold;
			BraneNo.CTCREx.TCRGetOutlierRejectionThreshold(out outlierThreshold);

			algDlg.Algorithm = alg;
			algDlg.Alpha = a;
			algDlg.Beta = b;
			algDlg.Gamma = c;
			algDlg.Delta = d;
			algDlg.OutlierRejectionThreshold = outlierThreshold;

			if (algDlg.ShowDialog().Value)
			{
				BraneNo.CTCREx.TCRSetAlgorithmParameters(algDlg.Alpha, algDlg.Beta, algDlg.Gamma, algDlg.Delta);
				BraneNo.CTCREx.TCRSetAlgorithm(algDlg.Algorithm);
				BraneNo.CTCREx.TCRSetOutlierRejectionThreshold(algDlg.OutlierRejectionThreshold);
			}
		}

		private void Developer_MonitorQuantum_Click(object sender, RoutedEventArgs e)
		{
			CMonitorQuantumDlg monitorQuantum = new CMonitorQuantumDlg();

			monitorQuantum.Show();
		}

		private void _rbGenericIRIGUsesPCClockYear_Checked(object sender, RoutedEventArgs e)
		{
			BraneNo.TCR.TCRSetGenericIRIGOptions(BraneNo.TCR.TCR_GENERIC_IRIG_USES_PC_CLOCK_YEAR, 0);
		}

		private void _rbGenericIRIGContainsYear_Checked(object sender, RoutedEventArgs e)
		{
			BraneNo.TCR.TCRSetGenericIRIGOptions(BraneNo.TCR.TCR_GENERIC_IRIG_CONTAINS_YEAR, 0);
		}

		private void _rbGenericIRIGUsesFixedYear_Checked(object sender, RoutedEventArgs e)
		{
			UInt32 year;
			if (UInt32.TryParse(_txtGenericIrigYear.Text, out year))
			{
				BraneNo.TCR.TCRSetGenericIRIGOptions(BraneNo.TCR.TCR_GENERIC_IRIG_USES_FIXED_YEAR, (int)year);
			}
		}

		private void _txtGenericIrigYear_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
		{
			UInt32 year;
			// e.Text is only the newly typed text, so any non-digit keystroke is rejected with a
			// warning.
			if (!UInt32.TryParse(e.Text, out year))
			{
				MessageBox.Show("Year must be non-negative and numeric.", "Invalid Year", MessageBoxButton.OK, MessageBoxImage.Warning);
				e.Handled = true;
			}
		}

		private void _txtGenericIrigYear_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{
			UInt32 year;
			// The year is written only while it is the chosen option, so setting the text at start
			// does not overwrite the options that are read back there.
			if (_rbGenericIRIGUsesFixedYear.IsChecked.Value && UInt32.TryParse(_txtGenericIrigYear.Text, out year))
			{
				BraneNo.TCR.TCRSetGenericIRIGOptions(BraneNo.TCR.TCR_GENERIC_IRIG_USES_FIXED_YEAR, (int)year);
			}
		}

		private void Developer_ForceGenericIRIG_Click(object sender, RoutedEventArgs e)
		{
			// The menu item's check state is flipped here by hand. The value passed is 0 when it
			// was checked and 1 when it was not.
			BraneNo.CTCREx.TCRForceGenericIRIG(ForceGenericIRIG.IsChecked ? 0 : 1);
			ForceGenericIRIG.IsChecked = !ForceGenericIRIG.IsChecked;
		}
	}
}
