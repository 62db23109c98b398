namespace DBAGUI.Logic.GUI
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Reflection;
	using System.ServiceProcess;
	using System.Text;
	using System.Windows.Forms;

	using DBACommon.Logic.Helper;
	using DBACommon.Logic.Model;
	using DBAGUI.Logic.Model;
	using DBAGUI.Logic.WCF;
	using DBAGUI.Properties;

	using NLog;

	/// <summary>
	/// Contains Gui describing sessions.
	/// </summary>
	public partial class MainForm : Form
	{
		/// <summary>
		/// This is the delegate passed to BeginInvoke so the repaint runs on the UI thread.
		/// </summary>
		private delegate void RepaintDataGridView();
		static readonly Logger Log = NLog.LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Gets instance of SessionManager class - object which encapsulates collection of Sessions and its management.
		/// </summary>
		public MainFormController SessionManager { get; private set; }


		/// <summary>
		/// Initializes a new instance of the <see cref="MainForm"/> class.
		/// </summary>
		public MainForm()
		{
			this.InitializeComponent();
			this.SessionManager = new MainFormController();			
		}

		#region Form control event handlers
		/// <summary>
		/// Fired when form is loaded.
		/// Initializes GUI controls.
		/// </summary>
		/// <param name="sender">Source of event.</param>
		/// <param name="e">Event arguments.</param>
		private void MainFormLoad(object sender, EventArgs e)
		{
			Log.Info("Main form loading started");
            
            //Show version
            var versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            this.versionLabel.Text = string.Format("Version: {0}", versionInfo.ProductVersion);

			this.InitDataBindings();
			this.SessionManager.UpdateSessionListFromDataBase();
			this.SessionManager.UpdateSessionRuntimeValuesFromDatabase();
			this.UpdateStatusOfSessions();
			// The form is registered as UiToUpdate before StartWcfService is called. Keep this
			// order so the target is already set when the service is started.
			NotificationServiceImpl.UiToUpdate = this;
			this.SessionManager.StartWcfService();
			this.jobStatusLabel.Visible = false;
            this.UpdateServiceStatus();
        }

		/// <summary>
		/// Initializes DataGridView and its columns.
		/// </summary>
		private void InitDataBindings()
		{
			// This must be off before DataSource is set at the end of this method. Otherwise the
			// grid adds its own columns for every public property.
			this.SessionsDataGridView.AutoGenerateColumns = false;

			var ipAddressColumn = new DataGridViewTextBoxColumn
			                      	{
			                      		DataPropertyName = "IpAddress", 
										HeaderText = "IP Address",
										DefaultCellStyle =
										{
											Alignment = DataGridViewContentAlignment.MiddleLeft
										}
			                      	};

			var siteNameColumn = new DataGridViewTextBoxColumn
			                     	{
			                     		DataPropertyName = "SiteName",
										HeaderText = "Site name",
										DefaultCellStyle =
										{
											Alignment = DataGridViewContentAlignment.MiddleCenter
										}
			                     	};

		    var dataTypeColumn = new DataGridViewTextBoxColumn
			                     	{
			                           DataPropertyName = "DataTypeToString", 
									   HeaderText = "Data Type",
									   DefaultCellStyle =
									   {
											Alignment = DataGridViewContentAlignment.MiddleCenter
									   }
			                     	};

			var statusColumn = new DataGridViewTextBoxColumn
			                   	{
			                   		DataPropertyName = "Status", 
									HeaderText = "Status",
									DefaultCellStyle =
									{
										Alignment = DataGridViewContentAlignment.MiddleCenter
									}
			                   	};

			var lastReceivedCdrTimeColumn = new DataGridViewTextBoxColumn
			                                	{
			                                		DataPropertyName = "LastReceivedCdrTime", 
													HeaderText = "Last Received CDR Time",
													DefaultCellStyle =
													{
														Alignment = DataGridViewContentAlignment.MiddleCenter
													}
			                                	};

			var lastReceivedTrfTimeColumn = new DataGridViewTextBoxColumn
			                                	{
			                                		DataPropertyName = "LastReceivedTrfTime", 
													HeaderText = "Last Received TRF Time",
													DefaultCellStyle =
													{
														Alignment = DataGridViewContentAlignment.MiddleCenter
													}
			                                	};

			// Display order follows the order of Add, not the order of declaration, so Status
			// comes before Data Type.
			this.SessionsDataGridView.Columns.Add(ipAddressColumn);
			this.SessionsDataGridView.Columns.Add(siteNameColumn);
			this.SessionsDataGridView.Columns.Add(statusColumn);
			this.SessionsDataGridView.Columns.Add(dataTypeColumn);
			this.SessionsDataGridView.Columns.Add(lastReceivedCdrTimeColumn);
			this.SessionsDataGridView.Columns.Add(lastReceivedTrfTimeColumn);

			foreach (DataGridViewColumn column in this.SessionsDataGridView.Columns)
			{
				// Integer division runs before the final subtraction, so each column gets (width -
				// 20) / count, minus 1. With the designer width of 782 and six columns: (782 - 20)
				// / 6 - 1 = 127 - 1 = 126 pixels. This runs after all columns are added, so Count
				// is already 6.
				column.Width = (this.SessionsDataGridView.Size.Width - 20) / this.SessionsDataGridView.Columns.Count - 1;
			}

			this.SessionsDataGridView.DataSource = this.SessionManager.Sessions;
			Log.Info("Data bindings configured successfully");
		}

		/// <summary>
		/// Fired when event that the new connection button is pressed.
		/// </summary>
		/// <param name="sender">Source of event.</param>
		/// <param name="e">Event arguments.</param>
		private void NewConnectionToolStripButtonClick(object sender, EventArgs e)
		{
			Log.Info("Add button pressed");
			// A null session opens the dialog for a new session. EditSessionToolStripButtonClick
			// passes the selected one instead.
			var newSessionForm = new NewSessionForm(null);
			newSessionForm.ShowDialog(this);
			newSessionForm.Dispose();
		}

		/// <summary>
		/// Fired when event that the Delete session button is pressed.
		/// </summary>
		/// <param name="sender">Source of event.</param>
		/// <param name="e">Event arguments.</param>
		private void DeleteSessionToolStripButtonClick(object sender, EventArgs e)
		{
			Log.Info("Delete button pressed");
			SessionInfo selectedSession = this.GetSelectedSession();
			// Active sessions cannot be deleted. The same rule is enforced through the disabled
			// button in ChangeStateOfButtons.
			if (selectedSession != null && selectedSession.Status != SessionState.Connected)
			{
				if (MessageBox.Show(Resources.MainForm_Remove_Session_Confirmation, Resources.MainForm_MessageBox_Delete_session_header, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					this.SessionManager.DeleteSession(selectedSession);
				}
			}

			// The count label is refreshed even when nothing was deleted or the user answered No.
			this.UpdateSessionCountLabel();
		}

		/// <summary>
		/// Fired when edit session button is pressed.
		/// </summary>
		/// <param name="sender">Source of event.</param>
		/// <param name="e">Event arguments.</param>
		private void EditSessionToolStripButtonClick(object sender, EventArgs e)
		{
			Log.Info("Edit button pressed");
			SessionInfo selectedSession = this.GetSelectedSession();

			// Active sessions cannot be edited, matching the button states set in
			// ChangeStateOfButtons.
			if (selectedSession != null && selectedSession.Status != SessionState.Connected)
			{
				var newSessionForm = new NewSessionForm(selectedSession);
				newSessionForm.ShowDialog(this);
				newSessionForm.Dispose();
			}
		}

		/// <summary>
		/// Fired when "Hide to tray" button is pressed.
		/// </summary>
		/// <param name="sender">Source of event.</param>
		/// <param name="e">Event arguments.</param>
		private void HideToTrayToolStripButtonClick(object sender, EventArgs e)
		{
			Log.Debug("Hide button pressed");
			// The tray icon is visible only while the window is hidden. DBANotifyIconDoubleClick
			// reverses both steps.
			this.DBANotifyIcon.Visible = true;
			this.Hide();
		}

		/// <summary>
		/// Fired when minimized application's icon in tray is double clicked.
		/// </summary>
		/// <param name="sender">Source of event.</param>
		/// <param name="e">Event arguments.</param>
		private void DBANotifyIconDoubleClick(object sender, EventArgs e)
		{
			Log.Debug("Restore application from tray");
			this.DBANotifyIcon.Visible = false;
			this.Show();
		}

		/// <summary>
		/// Fired when update button is pressed.
		/// </summary>
		/// <param name="sender">Source of event.</param>
		/// <param name="e">Event arguments.</param>
		private void UpdateInfoToolStripButtonClick(object sender, EventArgs e)
		{
			Log.Info("UpdateInfo button pressed");
			// The session list is reloaded before its runtime values. The status query at the end
			// is asynchronous, so this handler returns before it completes.
			this.SessionManager.UpdateSessionListFromDataBase();
			this.SessionManager.UpdateSessionRuntimeValuesFromDatabase();
            this.UpdateServiceStatus();
			this.UpdateStatusOfSessions();
		}

        /// <summary>
        /// Query remote service for status of already running sessions.
        /// </summary>
		public void UpdateStatusOfSessions()
		{
			Log.Info("Request update from service...");
			// Only one background operation runs at a time. A refresh requested while the worker
			// is busy is dropped, not queued.
			if (this.wcfBackgroundWorker.IsBusy)
			{
				return;
			}

			var bgwArgument = new BackgroundWorkerArgument {Action = BackgroundWorkerAction.GetStatusOfSessions};
			this.jobStatusLabel.Text = "Updating sessions list...";
			this.jobStatusLabel.Visible = true;
			Log.Info("Starting background worker...");
			this.wcfBackgroundWorker.RunWorkerAsync(bgwArgument);
		}

		/// <summary>
		/// Fired when "Start session" button is pressed.
		/// </summary>
		/// <param name="sender">Source of event.</param>
		/// <param name="e">Event arguments.</param>
		private void StartSessionToolStripButtonClick(object sender, EventArgs e)
		{
			Log.Info("Start button pressed");
			SessionInfo selectedSession = this.GetSelectedSession();

			// Start and stop are silently ignored while another background operation is running.
			if (selectedSession == null || this.wcfBackgroundWorker.IsBusy)
			{
				return;
			}

			var bgwArgument = new BackgroundWorkerArgument();
			bgwArgument.Action = BackgroundWorkerAction.StartSession;
			bgwArgument.SessionInfo = selectedSession;
			this.jobStatusLabel.Text = "Starting session...";
			this.jobStatusLabel.Visible = true;
			Log.Info("Starting background worker...");
			this.wcfBackgroundWorker.RunWorkerAsync(bgwArgument);
		}

		/// <summary>
		/// Fired when stop session button is pressed.
		/// </summary>
		/// <param name="sender">Source of event.</param>
		/// <param name="e">Event arguments.</param>
		private void StopSessionToolStripButtonClick(object sender, EventArgs e)
		{
			Log.Info("Stop button pressed");
			SessionInfo selectedSession = this.GetSelectedSession();

			if (selectedSession == null || this.wcfBackgroundWorker.IsBusy)
			{
				return;
			}

			var bgwArgument = new BackgroundWorkerArgument();
			bgwArgument.Action = BackgroundWorkerAction.StopSession;
			bgwArgument.SessionInfo = selectedSession;
			this.jobStatusLabel.Text = "Stopping session...";
			this.jobStatusLabel.Visible = true;
			Log.Info("Starting background worker...");
			this.wcfBackgroundWorker.RunWorkerAsync(bgwArgument);
		}
		#endregion

		#region Misc gui event handlers
		/// <summary>
		/// Fired when selected rows in DataGridView changes.
		/// </summary>
		/// <param name="sender">Source of event.</param> 
		/// <param name="e">Event arguments.</param>
		private void SessionsDataGridViewSelectionChanged(object sender, EventArgs e)
		{
			this.ChangeStateOfButtons();
		}

		/// <summary>
		/// Changes enabled state of button based on information about selected session.
		/// </summary>
		private void ChangeStateOfButtons()
		{
			SessionInfo selectedSession = this.GetSelectedSession();
			if (selectedSession == null)
			{
				this.StartSessionToolStripButton.Enabled = false;
				this.DeleteSessionToolStripButton.Enabled = false;
				this.EditSessionToolStripButton.Enabled = false;
				this.StopSessionToolStripButton.Enabled = false;
			}
			else if (selectedSession.Status == SessionState.Connected)
			{
				this.StartSessionToolStripButton.Enabled = false;
				this.DeleteSessionToolStripButton.Enabled = false;
				this.EditSessionToolStripButton.Enabled = false;
				this.StopSessionToolStripButton.Enabled = true;
			}
			else
			{
				// Disconnected, or Unknown: a session that the service does not run. The click
				// handlers refuse only a Connected session, so these buttons follow the same rule.
				this.StartSessionToolStripButton.Enabled = true;
				this.DeleteSessionToolStripButton.Enabled = true;
				this.EditSessionToolStripButton.Enabled = true;
				this.StopSessionToolStripButton.Enabled = false;
			}
		}

		/// <summary>
		/// Returns information about selected session.
		/// </summary>
		/// <returns>Selected session, or null if no row is selected.</returns>
		private SessionInfo GetSelectedSession()
		{
			SessionInfo selectedSession = null;
			// Mono's grid selects a row while it removes one, after the list has dropped it, so the
			// index is checked against the list.
			if (this.SessionsDataGridView.SelectedRows.Count > 0 && this.SessionsDataGridView.SelectedRows[0].Index < this.SessionManager.Sessions.Count)
			{
				// The row index is used directly as a position in SessionManager.Sessions. This
				// holds only while the grid rows stay in list order. Sorting goes through
				// SessionManager.Sort and a repaint, not through the grid itself.
				selectedSession = this.SessionManager.Sessions[this.SessionsDataGridView.SelectedRows[0].Index];
				Log.Info(string.Format("Selected session: {0}",selectedSession));
			}

			return selectedSession;
		}

		/// <summary>
		/// Performs action requested from background worker in separate thread.
		/// </summary>
		/// <param name="sender"> Background worker. </param>
		/// <param name="e">Event arguments.</param>
		private void WcfBackgroundWorkerDoWork(object sender, DoWorkEventArgs e)
		{
			var argument = e.Argument as BackgroundWorkerArgument;

			if (argument == null)
			{
				return;
			}

			switch (argument.Action)
			{
				case BackgroundWorkerAction.StartSession:
					// DoWork runs on a worker thread. Controls must not be touched here; UI
					// changes belong in WcfBackgroundWorkerRunWorkerCompleted.
					e.Result = this.SessionManager.RunSession(argument.SessionInfo);
					break;

				case BackgroundWorkerAction.StopSession:
					e.Result = this.SessionManager.StopSession(argument.SessionInfo);
					break;

				case BackgroundWorkerAction.GetStatusOfSessions:
					e.Result = this.SessionManager.UpdateStatusOfSessions();
					break;
			}
		}

		/// <summary>
		/// Fired when background worker was finished.
		/// </summary>
		/// <param name="sender"> Background worker. </param>
		/// <param name="e">Event arguments.</param>
		private void WcfBackgroundWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			this.jobStatusLabel.Visible = false;
			var result = (BackgroundWorkerResult) e.Result;
			Log.Info(string.Format("Background worker completed: {0}", result));
			if (result.Success == false)
			{
				// A failed status refresh is shown in the status bar with a tooltip. Failed start
				// and stop show a message box instead.
				if (result.Action == BackgroundWorkerAction.GetStatusOfSessions)
				{
					this.jobStatusLabel.Text = "Communication problem!";
					this.jobStatusLabel.ToolTipText = this.GetCommunicationErrorTooltipText();
					this.jobStatusLabel.Visible = true;
				}
				else
				{
					// The exception message from the worker is preferred over the ErrorText in the
					// result.
					MessageBox.Show(e.Error != null ? e.Error.Message : result.ErrorText, "Error occurred during operation", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}

			// RunWorkerAsync is only called from handlers on the UI thread, so this handler
			// normally runs there and the direct call is the usual path. BeginInvoke covers a call
			// from any other thread.
			if (this.SessionsDataGridView.InvokeRequired)
			{
				var repaint = new RepaintDataGridView(this.RepaintSessionDataGridView);
				this.BeginInvoke(repaint);
				return;
			}

			this.RepaintSessionDataGridView();
		}

		/// <summary>
		/// Repaints DataGridView. This method can be called from other thread.
		/// </summary>
		public void RepaintSessionDataGridView()
		{
			// The grid re-reads Sessions after changes made outside it. The buttons and the count
			// are then recomputed, since the selected session's status may have changed.
			this.SessionsDataGridView.EndEdit();
			this.SessionsDataGridView.ResetBindings();
			this.SessionsDataGridView.Refresh();
			this.ChangeStateOfButtons();
			this.UpdateSessionCountLabel();
		}

		/// <summary>
		/// Updates indicator of sessions count.
		/// </summary>
		public void UpdateSessionCountLabel()
		{
			// This shows active/total, for example "Sessions: 2/5".
			this.labelSessionCount.Text = string.Format("Sessions: {0}/{1}", this.SessionManager.ActiveSessionCount, this.SessionManager.Sessions.Count);
		}

		/// <summary>
		/// Fired when application is being closed.
		/// </summary>
		/// <param name="sender">Source of event.</param>
		/// <param name="e">Event arguments.</param>
		private void MainFormFormClosing(object sender, FormClosingEventArgs e)
		{
			Log.Info("Application is being closed...");
			// The WCF service is stopped on every close, and closing is never cancelled here.
			this.SessionManager.StopWcfService();
		}

        /// <summary>
        /// Handles status label of service.
        /// </summary>
        private void UpdateServiceStatus()
        {
            string status;
            try
            {
                // Refresh and Status throw when the service named in DbaConstants.DbaServiceName
                // is not installed or cannot be queried, and Mono's controller throws on the name
                // itself. Any such failure is shown as "???".
                this.serviceController.ServiceName = DbaConstants.DbaServiceName;
                this.serviceController.Refresh();
                status = this.serviceController.Status.ToString();
                Log.Info(string.Format("Updated service status: {0}", status));
            }
            catch
            {
                status = "???";
            }

            this.serviceStatusLabel.Text = string.Format("Service status: {0}", status);
        }

		/// <summary>
		/// Generates tool tip text with information about last communication error.
		/// </summary>
		/// <returns>Tooltip text.</returns>
		private string GetCommunicationErrorTooltipText()
		{
			var tooltipText = new StringBuilder();
			tooltipText.AppendLine("Error occurred while communicating to DBA service.");
            tooltipText.AppendLine("This could happen due to either service shutdown or internal error. Please check logs for details.");
			return tooltipText.ToString();
		}
		#endregion

        #region Sorting Handlers

        private void SessionsDataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            var columnIndex = e.ColumnIndex;
            var name = this.SessionsDataGridView.Columns[columnIndex].DataPropertyName;
            // Only these three columns can be sorted. Clicks on the other column headers are
            // ignored.
            if(name.Equals("IpAddress") || name.Equals("SiteName") || name.Equals("Status"))
            {
                this.SessionManager.Sort(name);
                this.RepaintSessionDataGridView();
            }
        }
        #endregion
    }
}
