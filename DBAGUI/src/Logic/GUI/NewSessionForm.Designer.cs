namespace DBAGUI.Logic.GUI
{
    partial class NewSessionForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.LoginTextBox = new System.Windows.Forms.TextBox();
            this.sessionInfoBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.FTPLoginTextBox = new System.Windows.Forms.TextBox();
            this.UseDefaultCheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.CollectTRFCheckBox = new System.Windows.Forms.CheckBox();
            this.PasswordTextBox = new System.Windows.Forms.TextBox();
            this.CollectCDRCheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.FTPPasswordTextBox = new System.Windows.Forms.TextBox();
            this.UseSFTPCheckBox = new System.Windows.Forms.CheckBox();
            this.CreateButton = new System.Windows.Forms.Button();
            this.CancelButton = new System.Windows.Forms.Button();
            this.checkboxReconnect = new System.Windows.Forms.CheckBox();
            this.ipTextBox = new System.Windows.Forms.TextBox();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.siteNameTextBox = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.sessionInfoBindingSource)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(74, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Call Server IP:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(38, 22);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(36, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Login:";
            // 
            // LoginTextBox
            // 
            this.LoginTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.sessionInfoBindingSource, "Login", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.LoginTextBox.Location = new System.Drawing.Point(80, 19);
            this.LoginTextBox.MaxLength = 11;
            this.LoginTextBox.Name = "LoginTextBox";
            this.LoginTextBox.Size = new System.Drawing.Size(94, 20);
            this.LoginTextBox.TabIndex = 2;
            this.LoginTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.LoginTextBoxValidating);
            // 
            // sessionInfoBindingSource
            // 
            this.sessionInfoBindingSource.DataSource = typeof(DBAGUI.Logic.Model.SessionInfo);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(18, 48);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(56, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "Password:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(28, 22);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(55, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "FTP login:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(5, 48);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(78, 13);
            this.label5.TabIndex = 7;
            this.label5.Text = "FTP password:";
            // 
            // FTPLoginTextBox
            // 
            this.FTPLoginTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.sessionInfoBindingSource, "FtpUsername", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.FTPLoginTextBox.Location = new System.Drawing.Point(86, 19);
            this.FTPLoginTextBox.Name = "FTPLoginTextBox";
            this.FTPLoginTextBox.Size = new System.Drawing.Size(94, 20);
            this.FTPLoginTextBox.TabIndex = 6;
            // 
            // UseDefaultCheckBox
            // 
            this.UseDefaultCheckBox.AutoSize = true;
            this.UseDefaultCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.sessionInfoBindingSource, "UseDefaultCredentials", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.UseDefaultCheckBox.Location = new System.Drawing.Point(8, 71);
            this.UseDefaultCheckBox.Name = "UseDefaultCheckBox";
            this.UseDefaultCheckBox.Size = new System.Drawing.Size(134, 17);
            this.UseDefaultCheckBox.TabIndex = 8;
            this.UseDefaultCheckBox.Text = "Use default credentials";
            this.UseDefaultCheckBox.UseVisualStyleBackColor = true;
            this.UseDefaultCheckBox.CheckedChanged += new System.EventHandler(this.UseDefaultCheckBoxCheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.CollectTRFCheckBox);
            this.groupBox1.Controls.Add(this.PasswordTextBox);
            this.groupBox1.Controls.Add(this.CollectCDRCheckBox);
            this.groupBox1.Controls.Add(this.LoginTextBox);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Location = new System.Drawing.Point(12, 32);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(194, 117);
            this.groupBox1.TabIndex = 11;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "General settings";
            // 
            // CollectTRFCheckBox
            // 
            this.CollectTRFCheckBox.AutoSize = true;
            this.CollectTRFCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.sessionInfoBindingSource, "CollectTraffic", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.CollectTRFCheckBox.Location = new System.Drawing.Point(80, 94);
            this.CollectTRFCheckBox.Name = "CollectTRFCheckBox";
            this.CollectTRFCheckBox.Size = new System.Drawing.Size(91, 17);
            this.CollectTRFCheckBox.TabIndex = 35;
            this.CollectTRFCheckBox.Text = "Collect Traffic";
            this.CollectTRFCheckBox.UseVisualStyleBackColor = true;
            this.CollectTRFCheckBox.Validating += new System.ComponentModel.CancelEventHandler(this.CollectTrfCheckBoxValidating);
            // 
            // PasswordTextBox
            // 
            this.PasswordTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.sessionInfoBindingSource, "Password", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.PasswordTextBox.Location = new System.Drawing.Point(80, 45);
            this.PasswordTextBox.MaxLength = 16;
            this.PasswordTextBox.Name = "PasswordTextBox";
            this.PasswordTextBox.PasswordChar = '*';
            this.PasswordTextBox.Size = new System.Drawing.Size(94, 20);
            this.PasswordTextBox.TabIndex = 3;
            this.PasswordTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.PasswordTextBoxValidating);
            // 
            // CollectCDRCheckBox
            // 
            this.CollectCDRCheckBox.AutoSize = true;
            this.CollectCDRCheckBox.CausesValidation = false;
            this.CollectCDRCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.sessionInfoBindingSource, "CollectCdr", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.CollectCDRCheckBox.Location = new System.Drawing.Point(80, 71);
            this.CollectCDRCheckBox.Name = "CollectCDRCheckBox";
            this.CollectCDRCheckBox.Size = new System.Drawing.Size(84, 17);
            this.CollectCDRCheckBox.TabIndex = 34;
            this.CollectCDRCheckBox.Text = "Collect CDR";
            this.CollectCDRCheckBox.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.FTPPasswordTextBox);
            this.groupBox2.Controls.Add(this.UseSFTPCheckBox);
            this.groupBox2.Controls.Add(this.FTPLoginTextBox);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.UseDefaultCheckBox);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Location = new System.Drawing.Point(212, 32);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(198, 117);
            this.groupBox2.TabIndex = 12;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "FTP settings";
            this.groupBox2.Validating += new System.ComponentModel.CancelEventHandler(this.GroupBox2Validating);
            // 
            // FTPPasswordTextBox
            // 
            this.FTPPasswordTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.sessionInfoBindingSource, "FtpPassword", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.FTPPasswordTextBox.Location = new System.Drawing.Point(86, 45);
            this.FTPPasswordTextBox.Name = "FTPPasswordTextBox";
            this.FTPPasswordTextBox.PasswordChar = '*';
            this.FTPPasswordTextBox.Size = new System.Drawing.Size(94, 20);
            this.FTPPasswordTextBox.TabIndex = 7;
            // 
            // UseSFTPCheckBox
            // 
            this.UseSFTPCheckBox.AutoSize = true;
            this.UseSFTPCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.sessionInfoBindingSource, "UseSftp", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.UseSFTPCheckBox.Location = new System.Drawing.Point(8, 94);
            this.UseSFTPCheckBox.Name = "UseSFTPCheckBox";
            this.UseSFTPCheckBox.Size = new System.Drawing.Size(75, 17);
            this.UseSFTPCheckBox.TabIndex = 9;
            this.UseSFTPCheckBox.Text = "Use SFTP";
            this.UseSFTPCheckBox.UseVisualStyleBackColor = true;
            this.UseSFTPCheckBox.CheckedChanged += new System.EventHandler(this.UseSftpCheckBoxCheckedChanged);
            // 
            // CreateButton
            // 
            this.CreateButton.Location = new System.Drawing.Point(254, 155);
            this.CreateButton.Name = "CreateButton";
            this.CreateButton.Size = new System.Drawing.Size(75, 23);
            this.CreateButton.TabIndex = 30;
            this.CreateButton.Text = "Save";
            this.CreateButton.UseVisualStyleBackColor = true;
            this.CreateButton.Click += new System.EventHandler(this.CreateButtonClick);
            // 
            // CancelButton
            // 
            this.CancelButton.CausesValidation = false;
            this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton.Location = new System.Drawing.Point(335, 155);
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.Size = new System.Drawing.Size(75, 23);
            this.CancelButton.TabIndex = 31;
            this.CancelButton.Text = "Cancel";
            this.CancelButton.UseVisualStyleBackColor = true;
            this.CancelButton.Click += new System.EventHandler(this.CancelButtonClick);
            // 
            // checkboxReconnect
            // 
            this.checkboxReconnect.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.sessionInfoBindingSource, "ReconnectOnStartup", true));
            this.checkboxReconnect.Location = new System.Drawing.Point(12, 155);
            this.checkboxReconnect.Name = "checkboxReconnect";
            this.checkboxReconnect.Size = new System.Drawing.Size(225, 24);
            this.checkboxReconnect.TabIndex = 20;
            this.checkboxReconnect.Text = "Reconnect this session on service startup";
            this.checkboxReconnect.UseVisualStyleBackColor = true;
            // 
            // ipTextBox
            // 
            this.ipTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.sessionInfoBindingSource, "IpAddress", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.ipTextBox.Location = new System.Drawing.Point(92, 6);
            this.ipTextBox.MaxLength = 15;
            this.ipTextBox.Name = "ipTextBox";
            this.ipTextBox.Size = new System.Drawing.Size(94, 20);
            this.ipTextBox.TabIndex = 1;
            this.ipTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.IpTextBoxValidating);
            // 
            // errorProvider
            // 
            this.errorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.errorProvider.ContainerControl = this;
            // 
            // siteNameTextBox
            // 
            this.siteNameTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.sessionInfoBindingSource, "SiteName", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.siteNameTextBox.Location = new System.Drawing.Point(298, 6);
            this.siteNameTextBox.MaxLength = 50;
            this.siteNameTextBox.Name = "siteNameTextBox";
            this.siteNameTextBox.Size = new System.Drawing.Size(94, 20);
            this.siteNameTextBox.TabIndex = 32;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(238, 9);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(57, 13);
            this.label6.TabIndex = 33;
            this.label6.Text = "Site name:";
            // 
            // NewSessionForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(417, 187);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.siteNameTextBox);
            this.Controls.Add(this.ipTextBox);
            this.Controls.Add(this.checkboxReconnect);
            this.Controls.Add(this.CancelButton);
            this.Controls.Add(this.CreateButton);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewSessionForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit connection";
            ((System.ComponentModel.ISupportInitialize)(this.sessionInfoBindingSource)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox LoginTextBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox FTPLoginTextBox;
        private System.Windows.Forms.CheckBox UseDefaultCheckBox;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox UseSFTPCheckBox;
        private System.Windows.Forms.Button CreateButton;
        private System.Windows.Forms.Button CancelButton;
        private System.Windows.Forms.TextBox PasswordTextBox;
        private System.Windows.Forms.TextBox FTPPasswordTextBox;
        private System.Windows.Forms.CheckBox checkboxReconnect;
        private System.Windows.Forms.TextBox ipTextBox;
        private System.Windows.Forms.BindingSource sessionInfoBindingSource;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private System.Windows.Forms.CheckBox CollectTRFCheckBox;
        private System.Windows.Forms.CheckBox CollectCDRCheckBox;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox siteNameTextBox;
    }
    #endregion
}
