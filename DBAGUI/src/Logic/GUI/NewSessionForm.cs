/*
 * Edits one session's connection settings in a dialog bound to a SessionInfo object, then passes
 * the result to the owning MainForm's SessionManager. The constructor chooses New or Edit mode and
 * binds either a fresh object or a copy. The checkbox handlers rewrite the FTP credentials in that
 * object and refresh the bindings. Save runs ValidateAll, which clears the shared ValidationError
 * flag and fires every control's Validating handler; each handler checks only while a Button has
 * focus and sets the flag when a check fails. Only when no check failed does Save add or edit the
 * session, replace the listed entry on Edit, repaint the grid and close.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DBACommon.Logic.Helper;
using DBAGUI.Logic.Model;
using DBAGUI.Properties;
using NLog;

namespace DBAGUI.Logic.GUI
{
    public sealed partial class NewSessionForm : Form
    {
        #region Fields
        #endregion
        #region Properties
        /// <summary>
        /// Every binding reads and writes this object, and the handlers work on it rather than on
        /// the controls.
        /// </summary>
        private SessionInfo SessionInfo { get; set; }
        /// <summary>
        /// Set once in the constructor; it decides whether Save calls AddSession or EditSession.
        /// </summary>
        private readonly Mode _mode;
        /// <summary>
        /// ValidateAll resets this flag and any failing Validating handler sets it to true; no
        /// handler clears it, so one failure fails the whole Save.
        /// </summary>
        private bool ValidationError { get; set; }
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        #endregion
        #region Enums
        private enum Mode
        {
            New,
            Edit
        }
        #endregion

        #region C-tor
        public NewSessionForm(SessionInfo session)
        {
            InitializeComponent();

            // A null argument means a new session, and only then does the IP box stay enabled.
            if (session == null)
            {
                SessionInfo = new SessionInfo();
                _mode = Mode.New;
                Text = @"Edit connection - New";
            }
            else
            {
                // In Edit mode the bindings write into a copy, so the caller's object keeps its
                // values until Save stores the edit.
                SessionInfo = new SessionInfo(session.ToSessionData());
                _mode = Mode.Edit;
                // The IP is how Save later finds this session in the owner's list, so Edit mode
                // locks it.
                ipTextBox.Enabled = false;
                Text = "Edit connection - " + SessionInfo.IpAddress;
            }

            // The single item added here is the object every binding uses; ResetBindings pushes
            // its current values into the controls.
            sessionInfoBindingSource.Add(SessionInfo);
            sessionInfoBindingSource.ResetBindings(false);
        }
        #endregion
        #region Methods

        /// <summary>
        /// Every branch casts Owner to MainForm, so the dialog must be shown with that form as its
        /// owner.
        /// </summary>
        private void CreateButtonClick(object sender, EventArgs e)
        {
            if (ValidateAll())
            {
                Log.Info("Validation successful");
                bool ok = false;
                switch (_mode)
                {
                    case Mode.New:
                        // When this returns false, for example because the IP is already listed,
                        // the dialog stays open with the entered values so the user can correct
                        // them.
                        ok = ((MainForm) Owner).SessionManager.AddSession(SessionInfo);
                        if (!ok)
                        {
                            MessageBox.Show(
                                "Cannot add new session. Session with for the same IP address may already exist or internal error occurred. Please check log files for details.",
                                "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        break;
                    case Mode.Edit:
                        ok = ((MainForm) Owner).SessionManager.EditSession(SessionInfo);
                        if (!ok)
                        {
                            MessageBox.Show(
                                "Cannot edit the session. Please check log files for details.",
                                "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        break;
                }

                if (ok)
                {
                    if (_mode == Mode.Edit)
                    {
                        // The stored copy takes the listed session's place, with its runtime values.
                        var sessions = ((MainForm) Owner).SessionManager.Sessions;
                        // Matching by IP finds the edited entry, because the IP cannot change in
                        // Edit mode.
                        var listed = sessions.First(item => item.IpAddress == SessionInfo.IpAddress);
                        SessionInfo.Status = listed.Status;
                        SessionInfo.LastReceivedCdrTime = listed.LastReceivedCdrTime;
                        SessionInfo.LastReceivedTrfTime = listed.LastReceivedTrfTime;
                        sessions[sessions.IndexOf(listed)] = SessionInfo;
                    }
                    Log.Info("Closing dialog");
                    ((MainForm) Owner).RepaintSessionDataGridView();
                    Close();
                }
            }
        }

        private void UseDefaultCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            Log.Debug(string.Format("Use default checked, state: {0}", UseDefaultCheckBox.Checked));
            //update ftp username + password
            if (UseDefaultCheckBox.Checked)
            {
                // Example: with SFTP on, the name becomes the SFTP default and the typed password
                // is kept; with SFTP off, both name and password take the FTP defaults.
                SessionInfo.FtpUsername = UseSFTPCheckBox.Checked ? DbaConstants.DefaultSftpUserName : DbaConstants.DefaultFtpUserName;
                SessionInfo.FtpPassword = UseSFTPCheckBox.Checked ? SessionInfo.FtpPassword : DbaConstants.DefaultFtpPassword;
                // SessionInfo raises no change events, so the text boxes are refreshed here.
                sessionInfoBindingSource.ResetBindings(false);
            }

            //set fields if default credentials checked
            FTPLoginTextBox.Enabled = !UseDefaultCheckBox.Checked;
            // Under SFTP the password box stays editable even with default credentials, since this
            // handler sets no default password for SFTP.
            if (!UseSFTPCheckBox.Checked)
            {
                FTPPasswordTextBox.Enabled = !UseDefaultCheckBox.Checked;
            }
        }

        private void UseSftpCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            //set textBox if SFTP checked
            //free ftp password if there default credentials are set
            Log.Debug(string.Format("Use SFTP checked, state: {0}", UseSFTPCheckBox.Checked));
            // With defaults on, switching SFTP on enables the password box so the user can type
            // one; switching it off disables the box again and the FTP default password is filled
            // in below.
            if (UseDefaultCheckBox.Checked)
            {
                FTPPasswordTextBox.Enabled = UseSFTPCheckBox.Checked;
            }

            //update FTP username for SFTP mode
            if (UseSFTPCheckBox.Checked)
            {
                if (UseDefaultCheckBox.Checked)
                {
                    SessionInfo.FtpUsername = DbaConstants.DefaultSftpUserName;
                    //leave password untouched
                }
            }
            else
            {
                if (UseDefaultCheckBox.Checked)
                {
                    SessionInfo.FtpUsername = DbaConstants.DefaultFtpUserName;
                    SessionInfo.FtpPassword = DbaConstants.DefaultFtpPassword;
                }
            }
            // This runs even when defaults are off and the model is unchanged, which only re-reads
            // the same values.
            sessionInfoBindingSource.ResetBindings(false);
        }

        /// <summary>
        /// Nothing reaches SessionManager on this path, so in Edit mode the listed session keeps
        /// its old values.
        /// </summary>
        private void CancelButtonClick(object sender, EventArgs e)
        {
            Log.Info("Cancel button pressed");
            Close();
        }

        private void IpTextBoxValidating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // When the user tabs out of the box this check is skipped, so error icons appear only
            // on Save.
            if (IsValidateOnButtonClick())
            {
                Log.Debug(string.Format("Validate IP started: {0}", SessionInfo.IpAddress));
                if (!GeneralHelper.ValidateIpAddress(SessionInfo.IpAddress))
                {
                    ValidationError = true;
                    errorProvider.SetError(ipTextBox, Resources.NewSessionForm_Validation_IP_error);
                    Log.Debug("Validate IP - FAILED");
                }
                else
                {
                    errorProvider.SetError(ipTextBox, string.Empty);
                    Log.Debug("Validate IP - OK");
                }
            }
        }

        private void LoginTextBoxValidating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (IsValidateOnButtonClick())
            {
                Log.Debug(string.Format("Validate LOGIN started: {0}", SessionInfo.Login));
                // The check reads the bound model rather than the text box; the OnPropertyChanged
                // binding keeps the model in step with each keystroke.
                if (SessionInfo.Login.Length == 0)
                {
                    errorProvider.SetError(LoginTextBox, Resources.NewSessionForm_Validation_Login_error);
                    ValidationError = true;
                    Log.Debug("Validate LOGIN - FAILED");
                }
                else
                {
                    errorProvider.SetError(LoginTextBox, string.Empty);
                    Log.Debug("Validate LOGIN - OK");
                }
            }
        }

        private void PasswordTextBoxValidating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (IsValidateOnButtonClick())
            {
                Log.Debug("Validate PASSWORD started");
                if (SessionInfo.Password.Length == 0)
                {
                    errorProvider.SetError(PasswordTextBox, Resources.NewSessionForm_Validation_Password_error);
                    ValidationError = true;
                    Log.Debug("Validate PASSWORD - FAILED");
                }
                else
                {
                    errorProvider.SetError(PasswordTextBox, string.Empty);
                    Log.Debug("Validate PASSWORD - OK");
                }
            }
        }

        /// <summary>
        /// Both FTP fields are checked from the group box's own Validating event, and an empty
        /// value marks its own text box.
        /// </summary>
        private void GroupBox2Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (IsValidateOnButtonClick())
            {
                Log.Debug(string.Format("Validate FTP_LOGIN started: {0}", SessionInfo.FtpUsername));
                if (SessionInfo.FtpUsername.Length == 0)
                {
                    errorProvider.SetError(FTPLoginTextBox, Resources.NewSessionForm_Validation_Ftp_Login_error);
                    ValidationError = true;
                    Log.Debug("Validate FTP_LOGIN - FAILED");
                }
                else
                {
                    errorProvider.SetError(FTPLoginTextBox, string.Empty);
                    Log.Debug("Validate FTP_LOGIN - OK");
                }
                Log.Debug("Validate FTP_PASSWORD started");
                if (SessionInfo.FtpPassword.Length == 0)
                {
                    errorProvider.SetError(FTPPasswordTextBox, Resources.NewSessionForm_Validation_Ftp_Password_error);
                    ValidationError = true;
                    Log.Debug("Validate FTP_PASSWORD - FAILED");
                }
                else
                {
                    errorProvider.SetError(FTPPasswordTextBox, string.Empty);
                    Log.Debug("Validate FTP_PASSWORD - OK");
                }
            }
        }

        /// <summary>
        /// At least one of CDR and traffic must be set; if neither is, both checkboxes get the
        /// error icon.
        /// </summary>
        private void CollectTrfCheckBoxValidating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (IsValidateOnButtonClick())
            {
                Log.Debug(string.Format("Validate DATA TYPE started: CDR is {0}, TRF is {1}", SessionInfo.CollectCdr, SessionInfo.CollectTraffic));
                if (!SessionInfo.CollectCdr && !SessionInfo.CollectTraffic)
                {
                    errorProvider.SetError(CollectCDRCheckBox, Resources.NewSessionForm_Validation_CDR_TRF_error);
                    errorProvider.SetError(CollectTRFCheckBox, Resources.NewSessionForm_Validation_CDR_TRF_error);
                    ValidationError = true;
                    Log.Debug("Validate DATA TYPE - FAILED");
                }
                else
                {
                    errorProvider.SetError(CollectCDRCheckBox, string.Empty);
                    errorProvider.SetError(CollectTRFCheckBox, string.Empty);
                    Log.Debug("Validate DATA TYPE - OK");
                }
            }
        }


        /// <summary>
        /// Clicking Save gives the button focus before Click runs, so this returns true inside
        /// ValidateAll. While the user moves between fields it returns false and the handlers do
        /// nothing. The comparison is on the exact type Button, so a subclass of Button would not
        /// match.
        /// </summary>
        private bool IsValidateOnButtonClick()
        {
            return ActiveControl.GetType() == typeof (Button);
        }

        private bool ValidateAll()
        {
            // The flag is cleared first so an earlier failure does not carry over. The None
            // constraint then validates every child, including disabled ones such as the IP box in
            // Edit mode.
            ValidationError = false;

            //will call all CancelEvenHandler and after that will call Click
            ValidateChildren(ValidationConstraints.None);

            // The handlers never set e.Cancel, so this flag is the only signal that a check
            // failed.
            return !ValidationError;
        }

        #endregion
    }
}
