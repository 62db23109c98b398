namespace DBAGUI.Logic.GUI
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.ServiceProcess;
	using System.Windows.Forms;

	using DBAGUI.Properties;

	/// <summary>
	/// Class containing MainForm designer.
	/// </summary>
	public partial class MainForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components;

		/// <summary>
		/// DataGridView with sessions.
		/// </summary>
		private DataGridView SessionsDataGridView;

		/// <summary>
		/// Icon visible in tray when application is minimized.
		/// </summary>
		private NotifyIcon DBANotifyIcon;

		/// <summary>
		/// Status bar.
		/// </summary>
		private StatusStrip MainStatusStrip;

		/// <summary>
		/// Status bar indicator of overall sessions status.
		/// </summary>
		private ToolStripStatusLabel ToolStripStatusLabel;

		/// <summary>
		/// Background worker doing work in separate thread.
		/// </summary>
		private BackgroundWorker wcfBackgroundWorker;

		/// <summary>
		/// Button for querying new connection.
		/// </summary>
		private ToolStripButton NewConnectionToolStripButton;

		/// <summary>
		/// Button for editing selected session.
		/// </summary>
		private ToolStripButton EditSessionToolStripButton;

		/// <summary>
		/// Button for deleting selected session.
		/// </summary>
		private ToolStripButton DeleteSessionToolStripButton;

		/// <summary>
		/// Button for querying update of session status info.
		/// </summary>
		private ToolStripButton UpdateInfoToolStripButton;

		/// <summary>
		/// Button separator.
		/// </summary>
		private ToolStripSeparator toolStripSeparator1;

		/// <summary>
		/// Button used for starting selected session.
		/// </summary>
		private ToolStripButton StartSessionToolStripButton;

		/// <summary>
		/// Button used for stopping selected session.
		/// </summary>
		private ToolStripButton StopSessionToolStripButton;

		/// <summary>
		/// Button separator.
		/// </summary>
		private ToolStripSeparator toolStripSeparator2;

		/// <summary>
		/// Button used for hiding the application to tray.
		/// </summary>
		private ToolStripButton HideToTrayToolStripButton;

		/// <summary>
		/// Toolbar.
		/// </summary>
		private ToolStrip MainToolStrip;

		/// <summary>
		/// Label describing job of background worker.
		/// </summary>
		private ToolStripStatusLabel jobStatusLabel;

        /// <summary>
        /// Label displaying information about DBA service status.
        /// </summary>
	    private ToolStripStatusLabel serviceStatusLabel;

        /// <summary>
        /// Object describing DBA service.
        /// </summary>
	    private ServiceController serviceController;
	    private ToolStripStatusLabel versionLabel;
	    private ToolStripStatusLabel labelSessionCount;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
			this.SessionsDataGridView = new DataGridView();
			this.DBANotifyIcon = new NotifyIcon(this.components);
			this.MainStatusStrip = new StatusStrip();
			this.ToolStripStatusLabel = new ToolStripStatusLabel();
			this.versionLabel = new ToolStripStatusLabel();
			this.serviceStatusLabel = new ToolStripStatusLabel();
			this.labelSessionCount = new ToolStripStatusLabel();
			this.jobStatusLabel = new ToolStripStatusLabel();
			this.NewConnectionToolStripButton = new ToolStripButton();
			this.EditSessionToolStripButton = new ToolStripButton();
			this.DeleteSessionToolStripButton = new ToolStripButton();
			this.UpdateInfoToolStripButton = new ToolStripButton();
			this.toolStripSeparator1 = new ToolStripSeparator();
			this.StartSessionToolStripButton = new ToolStripButton();
			this.StopSessionToolStripButton = new ToolStripButton();
			this.toolStripSeparator2 = new ToolStripSeparator();
			this.HideToTrayToolStripButton = new ToolStripButton();
			this.MainToolStrip = new ToolStrip();
			this.wcfBackgroundWorker = new System.ComponentModel.BackgroundWorker();
			this.serviceController = new System.ServiceProcess.ServiceController();
			((ISupportInitialize)(this.SessionsDataGridView)).BeginInit();
			this.MainStatusStrip.SuspendLayout();
			this.MainToolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// SessionsDataGridView
			// 
			this.SessionsDataGridView.AllowUserToAddRows = false;
			this.SessionsDataGridView.AllowUserToDeleteRows = false;
			this.SessionsDataGridView.AllowUserToResizeColumns = false;
			this.SessionsDataGridView.AllowUserToResizeRows = false;
			this.SessionsDataGridView.BackgroundColor = SystemColors.ControlLight;
			this.SessionsDataGridView.BorderStyle = BorderStyle.None;
			this.SessionsDataGridView.CausesValidation = false;
			dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleCenter;
			dataGridViewCellStyle1.BackColor = SystemColors.Control;
			dataGridViewCellStyle1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			dataGridViewCellStyle1.ForeColor = SystemColors.WindowText;
			dataGridViewCellStyle1.SelectionBackColor = SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
			this.SessionsDataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
			this.SessionsDataGridView.Dock = DockStyle.Fill;
			this.SessionsDataGridView.Location = new Point(0, 33);
			this.SessionsDataGridView.MultiSelect = false;
			this.SessionsDataGridView.Name = "SessionsDataGridView";
			this.SessionsDataGridView.ReadOnly = true;
			dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle2.BackColor = SystemColors.Control;
			dataGridViewCellStyle2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			dataGridViewCellStyle2.ForeColor = SystemColors.WindowText;
			dataGridViewCellStyle2.SelectionBackColor = SystemColors.Highlight;
			dataGridViewCellStyle2.SelectionForeColor = SystemColors.HighlightText;
			dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
			this.SessionsDataGridView.RowHeadersDefaultCellStyle = dataGridViewCellStyle2;
			this.SessionsDataGridView.RowHeadersVisible = false;
			this.SessionsDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.SessionsDataGridView.Size = new Size(782, 460);
			this.SessionsDataGridView.TabIndex = 1;
			this.SessionsDataGridView.ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler(this.SessionsDataGridView_ColumnHeaderMouseClick);
			this.SessionsDataGridView.SelectionChanged += new EventHandler(this.SessionsDataGridViewSelectionChanged);
			// 
			// DBANotifyIcon
			// 
			this.DBANotifyIcon.Icon = ((Icon)(resources.GetObject("DBANotifyIcon.Icon")));
			this.DBANotifyIcon.Text = "Data Buffering & Access";
			this.DBANotifyIcon.DoubleClick += new EventHandler(this.DBANotifyIconDoubleClick);
			// 
			// MainStatusStrip
			// 
			this.MainStatusStrip.Items.AddRange(new ToolStripItem[] { this.ToolStripStatusLabel, this.versionLabel, this.serviceStatusLabel, this.labelSessionCount, this.jobStatusLabel });
			this.MainStatusStrip.Location = new Point(0, 493);
			this.MainStatusStrip.Name = "MainStatusStrip";
			this.MainStatusStrip.Size = new Size(782, 22);
			this.MainStatusStrip.SizingGrip = false;
			this.MainStatusStrip.TabIndex = 3;
			// 
			// ToolStripStatusLabel
			// 
			this.ToolStripStatusLabel.Name = "ToolStripStatusLabel";
			this.ToolStripStatusLabel.Size = new Size(0, 17);
			// 
            // versionLabel
            // 
            this.versionLabel.AutoSize = false;
            this.versionLabel.Name = "versionLabel";
            this.versionLabel.Size = new Size(120, 17);
            this.versionLabel.Text = "Version";
            this.versionLabel.TextAlign = ContentAlignment.MiddleLeft;
			// 
            // serviceStatusLabel
            // 
            this.serviceStatusLabel.AutoSize = false;
            this.serviceStatusLabel.Name = "serviceStatusLabel";
            this.serviceStatusLabel.Size = new Size(270, 17);
            this.serviceStatusLabel.Text = "Service status:";
            this.serviceStatusLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
			// labelSessionCount
			// 
			this.labelSessionCount.AutoSize = false;
			this.labelSessionCount.Name = "labelSessionCount";
			this.labelSessionCount.Size = new Size(100, 17);
			this.labelSessionCount.Text = "Sessions: ";
			this.labelSessionCount.TextAlign = ContentAlignment.MiddleLeft;
			this.labelSessionCount.ToolTipText = "Represents number of configured sessions: number of active sessions/total number of sessions.";
			// 
            // jobStatusLabel
            // 
            this.jobStatusLabel.AutoSize = false;
            this.jobStatusLabel.Name = "jobStatusLabel";
            this.jobStatusLabel.Size = new Size(170, 17);
            this.jobStatusLabel.Text = "Status";
            this.jobStatusLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
			// NewConnectionToolStripButton
			// 
			this.NewConnectionToolStripButton.AutoSize = false;
			this.NewConnectionToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.NewConnectionToolStripButton.Image = global::DBAGUI.Properties.Resources.new_connection;
			this.NewConnectionToolStripButton.ImageScaling = ToolStripItemImageScaling.None;
			this.NewConnectionToolStripButton.ImageTransparentColor = Color.Magenta;
			this.NewConnectionToolStripButton.Name = "NewConnectionToolStripButton";
			this.NewConnectionToolStripButton.Size = new Size(30, 30);
			this.NewConnectionToolStripButton.Text = "Create new session.";
			this.NewConnectionToolStripButton.Click += new EventHandler(this.NewConnectionToolStripButtonClick);
			// 
			// EditSessionToolStripButton
			// 
			this.EditSessionToolStripButton.AutoSize = false;
			this.EditSessionToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.EditSessionToolStripButton.Image = global::DBAGUI.Properties.Resources.edit_connection;
			this.EditSessionToolStripButton.ImageScaling = ToolStripItemImageScaling.None;
			this.EditSessionToolStripButton.ImageTransparentColor = Color.Magenta;
			this.EditSessionToolStripButton.Name = "EditSessionToolStripButton";
			this.EditSessionToolStripButton.Size = new Size(30, 30);
			this.EditSessionToolStripButton.Text = "Edit selected session.";
			this.EditSessionToolStripButton.Click += new EventHandler(this.EditSessionToolStripButtonClick);
			// 
			// DeleteSessionToolStripButton
			// 
			this.DeleteSessionToolStripButton.AutoSize = false;
			this.DeleteSessionToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.DeleteSessionToolStripButton.Image = global::DBAGUI.Properties.Resources.remove_connection;
			this.DeleteSessionToolStripButton.ImageScaling = ToolStripItemImageScaling.None;
			this.DeleteSessionToolStripButton.ImageTransparentColor = Color.Magenta;
			this.DeleteSessionToolStripButton.Name = "DeleteSessionToolStripButton";
			this.DeleteSessionToolStripButton.Size = new Size(30, 30);
			this.DeleteSessionToolStripButton.Text = "Delete selected session.";
			this.DeleteSessionToolStripButton.Click += new EventHandler(this.DeleteSessionToolStripButtonClick);
			// 
			// UpdateInfoToolStripButton
			// 
			this.UpdateInfoToolStripButton.AutoSize = false;
			this.UpdateInfoToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.UpdateInfoToolStripButton.Image = global::DBAGUI.Properties.Resources.refresh_connections;
			this.UpdateInfoToolStripButton.ImageScaling = ToolStripItemImageScaling.None;
			this.UpdateInfoToolStripButton.ImageTransparentColor = Color.Magenta;
			this.UpdateInfoToolStripButton.Name = "UpdateInfoToolStripButton";
			this.UpdateInfoToolStripButton.Size = new Size(30, 30);
			this.UpdateInfoToolStripButton.Text = "Update sessions status.";
			this.UpdateInfoToolStripButton.Click += new EventHandler(this.UpdateInfoToolStripButtonClick);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new Size(6, 23);
			// 
			// StartSessionToolStripButton
			// 
			this.StartSessionToolStripButton.AutoSize = false;
			this.StartSessionToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.StartSessionToolStripButton.Image = global::DBAGUI.Properties.Resources.start_connection;
			this.StartSessionToolStripButton.ImageScaling = ToolStripItemImageScaling.None;
			this.StartSessionToolStripButton.ImageTransparentColor = Color.Magenta;
			this.StartSessionToolStripButton.Name = "StartSessionToolStripButton";
			this.StartSessionToolStripButton.Size = new Size(30, 30);
			this.StartSessionToolStripButton.Text = "Hide to tray";
			this.StartSessionToolStripButton.ToolTipText = "Start selected session.";
			this.StartSessionToolStripButton.Click += new EventHandler(this.StartSessionToolStripButtonClick);
			// 
			// StopSessionToolStripButton
			// 
			this.StopSessionToolStripButton.AutoSize = false;
			this.StopSessionToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.StopSessionToolStripButton.Image = global::DBAGUI.Properties.Resources.stop_connection;
			this.StopSessionToolStripButton.ImageScaling = ToolStripItemImageScaling.None;
			this.StopSessionToolStripButton.ImageTransparentColor = Color.Magenta;
			this.StopSessionToolStripButton.Name = "StopSessionToolStripButton";
			this.StopSessionToolStripButton.Size = new Size(30, 30);
			this.StopSessionToolStripButton.Text = "Hide to tray";
			this.StopSessionToolStripButton.ToolTipText = "Stop selected session.";
			this.StopSessionToolStripButton.Click += new EventHandler(this.StopSessionToolStripButtonClick);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new Size(6, 23);
			// 
			// HideToTrayToolStripButton
			// 
			this.HideToTrayToolStripButton.AutoSize = false;
			this.HideToTrayToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.HideToTrayToolStripButton.Image = global::DBAGUI.Properties.Resources.hide_to_tray;
			this.HideToTrayToolStripButton.ImageScaling = ToolStripItemImageScaling.None;
			this.HideToTrayToolStripButton.ImageTransparentColor = Color.Magenta;
			this.HideToTrayToolStripButton.Name = "HideToTrayToolStripButton";
			this.HideToTrayToolStripButton.Size = new Size(30, 30);
			this.HideToTrayToolStripButton.Text = "Hide to tray";
			this.HideToTrayToolStripButton.ToolTipText = "Hide application window to the tray.";
			this.HideToTrayToolStripButton.Click += new EventHandler(this.HideToTrayToolStripButtonClick);
			// 
			// MainToolStrip
			// 
			this.MainToolStrip.Items.AddRange(new ToolStripItem[] {
            this.NewConnectionToolStripButton,
            this.EditSessionToolStripButton,
            this.DeleteSessionToolStripButton,
            this.UpdateInfoToolStripButton,
            this.toolStripSeparator1,
            this.StartSessionToolStripButton,
            this.StopSessionToolStripButton,
            this.toolStripSeparator2,
            this.HideToTrayToolStripButton});
			this.MainToolStrip.LayoutStyle = ToolStripLayoutStyle.Flow;
			this.MainToolStrip.Location = new Point(0, 0);
			this.MainToolStrip.Name = "MainToolStrip";
			this.MainToolStrip.Size = new Size(782, 33);
			this.MainToolStrip.TabIndex = 2;
			this.MainToolStrip.Text = "toolStrip1";
			// 
			// wcfBackgroundWorker
			// 
			this.wcfBackgroundWorker.DoWork += new DoWorkEventHandler(this.WcfBackgroundWorkerDoWork);
			this.wcfBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.WcfBackgroundWorkerRunWorkerCompleted);
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(782, 515);
			this.Controls.Add(this.SessionsDataGridView);
			this.Controls.Add(this.MainStatusStrip);
			this.Controls.Add(this.MainToolStrip);
			this.DoubleBuffered = true;
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "MainForm";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Data Buffering & Access";
			this.FormClosing += new FormClosingEventHandler(this.MainFormFormClosing);
			this.Load += new EventHandler(this.MainFormLoad);
			((ISupportInitialize)(this.SessionsDataGridView)).EndInit();
			this.MainStatusStrip.ResumeLayout(false);
			this.MainStatusStrip.PerformLayout();
			this.MainToolStrip.ResumeLayout(false);
			this.MainToolStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
