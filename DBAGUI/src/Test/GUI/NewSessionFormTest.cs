/*
 * Drives NewSessionForm through reflection. Private fields or properties are read by name, and the
 * private ValidateAll method is invoked so that each control's error text on the form's
 * ErrorProvider can be compared with the resource strings. Every test opens a new form with no
 * session and closes it afterwards. The cancel test swaps in a form built on an existing session.
 */
using System.Reflection;
using System.Windows.Forms;
using DBACommon.Logic.Helper;
using DBACommon.Logic.Model;
using DBAGUI.Logic.GUI;
using DBAGUI.Logic.Model;
using DBAGUI.Properties;
using NUnit.Framework;

namespace DBAGUI.Test.GUI
{
    /// <summary>
    /// The dialog's validation as Save runs it, with Save focused; needs a display (Xvfb).
    /// </summary>
    [TestFixture]
    internal class NewSessionFormTest
    {
        private NewSessionForm _form;

        /// <summary>
        /// Tries a non-public instance field first and falls back to a property of the same name.
        /// If neither exists, GetProperty yields null and the call throws.
        /// </summary>
        private T Member<T>(string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            var field = typeof(NewSessionForm).GetField(name, flags);
            return (T) (field != null ? field.GetValue(_form) : typeof(NewSessionForm).GetProperty(name, flags).GetValue(_form));
        }

        private bool ValidateAll()
        {
            _form.ActiveControl = Member<Button>("CreateButton");
            // Invoke returns object, which is unboxed here to the method's bool result.
            return (bool) typeof(NewSessionForm).GetMethod("ValidateAll", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(_form, null);
        }

        private string Error(string controlName)
        {
            // An empty string means the control has no error set, as the valid-input test checks.
            return Member<ErrorProvider>("errorProvider").GetError(Member<Control>(controlName));
        }

        [SetUp]
        public void ShowDialog()
        {
            // Passing null opens the form with no existing session; the form then holds its own
            // SessionInfo, which the second test edits.
            _form = new NewSessionForm(null);
            _form.Show();
        }

        [TearDown]
        public void CloseDialog()
        {
            _form.Close();
        }

        [Test]
        public void EmptyInputIsRefusedWithEachErrorText()
        {
            Assert.IsFalse(ValidateAll());
            Assert.AreEqual(Resources.NewSessionForm_Validation_IP_error, Error("ipTextBox"));
            Assert.AreEqual(Resources.NewSessionForm_Validation_Login_error, Error("LoginTextBox"));
            Assert.AreEqual(Resources.NewSessionForm_Validation_Password_error, Error("PasswordTextBox"));
            Assert.AreEqual(Resources.NewSessionForm_Validation_Ftp_Login_error, Error("FTPLoginTextBox"));
            Assert.AreEqual(Resources.NewSessionForm_Validation_Ftp_Password_error, Error("FTPPasswordTextBox"));
            Assert.AreEqual(Resources.NewSessionForm_Validation_CDR_TRF_error, Error("CollectCDRCheckBox"));
        }

        [Test]
        public void DefaultCredentialsFillTheFtpLoginAndValidInputPasses()
        {
            var session = Member<SessionInfo>("SessionInfo");
            session.IpAddress = "127.0.0.30";
            session.Login = "admin";
            session.Password = "secret";
            session.CollectTraffic = true;
            // The check box handlers write straight into the form's SessionInfo. Default
            // credentials put the default FTP user in FtpUsername, and turning on SFTP then
            // replaces it with the default SFTP user.
            Member<CheckBox>("UseDefaultCheckBox").Checked = true;
            Assert.AreEqual(DbaConstants.DefaultFtpUserName, session.FtpUsername);
            Member<CheckBox>("UseSFTPCheckBox").Checked = true;
            Assert.AreEqual(DbaConstants.DefaultSftpUserName, session.FtpUsername);

            Assert.IsTrue(ValidateAll());
            Assert.AreEqual("", Error("ipTextBox"));

            // The last octet of 300 is above 255, so the same otherwise valid input now fails.
            session.IpAddress = "127.0.0.300";
            Assert.IsFalse(ValidateAll());
        }

        [Test]
        public void CancelledEditLeavesTheListedSessionAsItWas()
        {
            var listed = new SessionInfo("127.0.0.31", "admin", "secret", "dba", "pw", true, false, false, false, SessionState.Unknown, false, "");
            // The setup form is closed before one is opened on the listed session; TearDown then
            // closes the replacement.
            _form.Close();
            _form = new NewSessionForm(listed);
            _form.Show();
            Member<Control>("FTPLoginTextBox").Text = "other";
            Member<Button>("CancelButton").PerformClick();
            // After Cancel, the text typed into the login box has not reached the session that was
            // passed in.
            Assert.AreEqual("dba", listed.FtpUsername);
        }
    }
}
