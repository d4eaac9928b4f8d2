/*
 * Modal settings dialog for a main login server and an optional sub server, each with host, port
 * and https/http choice. The constructor copies values from LicenseManager.Settings into the
 * controls, and closing with OK writes them back and calls Save. ServerChangedHandler runs on
 * every host or port edit and keeps OK disabled until the entries validate. When the settings hold
 * no sub server, the sub panel is hidden and disabled and its values are neither edited nor saved.
 */
using System;
using System.Windows.Forms;
using System.Net;

namespace RebroLauncher {
    public class LoginServerDialog : Form {
        #region member

        private Label serverLabel;
        private Label portLabel;
        private TextBox serverTextBox;
        private TextBox portTextBox;
        private RadioButton httpsRadioButton;
        private RadioButton httpRadioButton;
        private Label subServerLabel;
        private Label subPortLabel;
        private TextBox subServerTextBox;
        private TextBox subPortTextBox;
        private RadioButton subHttpsRadioButton;
        private RadioButton subHttpRadioButton;
        private Button okButton;
        private Button cancelButton;
        private Panel mainPanel;
        private Panel subPanel;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Shared settings object; this dialog reads it on construction and writes it only on an OK
        /// close.
        /// </summary>
        private LicenseManager.Settings settings;

        #endregion

        #region ctor

        public LoginServerDialog(LicenseManager.Settings settings) {
            InitializeComponent();

            this.settings = settings;
            LoadSettings();
        }

        #endregion

        #region Windows Form Designer generated code

        private void InitializeComponent() {
            this.serverLabel = new System.Windows.Forms.Label();
            this.portLabel = new System.Windows.Forms.Label();
            this.serverTextBox = new System.Windows.Forms.TextBox();
            this.portTextBox = new System.Windows.Forms.TextBox();
            this.httpsRadioButton = new System.Windows.Forms.RadioButton();
            this.httpRadioButton = new System.Windows.Forms.RadioButton();
            this.subServerLabel = new System.Windows.Forms.Label();
            this.subPortLabel = new System.Windows.Forms.Label();
            this.subPortTextBox = new System.Windows.Forms.TextBox();
            this.subServerTextBox = new System.Windows.Forms.TextBox();
            this.subHttpsRadioButton = new System.Windows.Forms.RadioButton();
            this.subHttpRadioButton = new System.Windows.Forms.RadioButton();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.mainPanel = new System.Windows.Forms.Panel();
            this.subPanel = new System.Windows.Forms.Panel();
            this.mainPanel.SuspendLayout();
            this.subPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // serverLabel
            // 
            this.serverLabel.AutoSize = true;
            this.serverLabel.Location = new System.Drawing.Point(12, 15);
            this.serverLabel.Name = "serverLabel";
            this.serverLabel.Size = new System.Drawing.Size(45, 12);
            this.serverLabel.TabIndex = 0;
            this.serverLabel.Text = "サーバー";
            // 
            // portLabel
            // 
            this.portLabel.AutoSize = true;
            this.portLabel.Location = new System.Drawing.Point(12, 40);
            this.portLabel.Name = "portLabel";
            this.portLabel.Size = new System.Drawing.Size(33, 12);
            this.portLabel.TabIndex = 2;
            this.portLabel.Text = "ポート";
            // 
            // serverTextBox
            // 
            this.serverTextBox.Location = new System.Drawing.Point(80, 12);
            this.serverTextBox.Name = "serverTextBox";
            this.serverTextBox.Size = new System.Drawing.Size(258, 19);
            this.serverTextBox.TabIndex = 1;
            this.serverTextBox.TextChanged += new System.EventHandler(this.ServerChangedHandler);
            // 
            // portTextBox
            // 
            this.portTextBox.Location = new System.Drawing.Point(80, 37);
            this.portTextBox.Name = "portTextBox";
            this.portTextBox.Size = new System.Drawing.Size(80, 19);
            this.portTextBox.TabIndex = 3;
            this.portTextBox.TextChanged += new System.EventHandler(this.ServerChangedHandler);
            // 
            // httpsRadioButton
            // 
            this.httpsRadioButton.AutoSize = true;
            this.httpsRadioButton.Checked = true;
            this.httpsRadioButton.Location = new System.Drawing.Point(192, 38);
            this.httpsRadioButton.Name = "httpsRadioButton";
            this.httpsRadioButton.Size = new System.Drawing.Size(49, 16);
            this.httpsRadioButton.TabIndex = 4;
            this.httpsRadioButton.TabStop = true;
            this.httpsRadioButton.Text = "https";
            this.httpsRadioButton.UseVisualStyleBackColor = true;
            this.httpsRadioButton.CheckedChanged += new System.EventHandler(this.UseSslChangedHandler);
            // 
            // httpRadioButton
            // 
            this.httpRadioButton.AutoSize = true;
            this.httpRadioButton.Location = new System.Drawing.Point(257, 38);
            this.httpRadioButton.Name = "httpRadioButton";
            this.httpRadioButton.Size = new System.Drawing.Size(43, 16);
            this.httpRadioButton.TabIndex = 5;
            this.httpRadioButton.TabStop = true;
            this.httpRadioButton.Text = "http";
            this.httpRadioButton.UseVisualStyleBackColor = true;
            // 
            // subServerLabel
            // 
            this.subServerLabel.AutoSize = true;
            this.subServerLabel.Location = new System.Drawing.Point(12, 15);
            this.subServerLabel.Name = "subServerLabel";
            this.subServerLabel.Size = new System.Drawing.Size(64, 12);
            this.subServerLabel.TabIndex = 6;
            this.subServerLabel.Text = "サブサーバー";
            // 
            // subPortLabel
            // 
            this.subPortLabel.AutoSize = true;
            this.subPortLabel.Location = new System.Drawing.Point(12, 40);
            this.subPortLabel.Name = "subPortLabel";
            this.subPortLabel.Size = new System.Drawing.Size(33, 12);
            this.subPortLabel.TabIndex = 8;
            this.subPortLabel.Text = "ポート";
            // 
            // subPortTextBox
            // 
            this.subPortTextBox.Location = new System.Drawing.Point(80, 37);
            this.subPortTextBox.Name = "subPortTextBox";
            this.subPortTextBox.Size = new System.Drawing.Size(80, 19);
            this.subPortTextBox.TabIndex = 9;
            this.subPortTextBox.TextChanged += new System.EventHandler(this.ServerChangedHandler);
            // 
            // subServerTextBox
            // 
            this.subServerTextBox.Location = new System.Drawing.Point(80, 12);
            this.subServerTextBox.Name = "subServerTextBox";
            this.subServerTextBox.Size = new System.Drawing.Size(258, 19);
            this.subServerTextBox.TabIndex = 7;
            this.subServerTextBox.TextChanged += new System.EventHandler(this.ServerChangedHandler);
            // 
            // subHttpsRadioButton
            // 
            this.subHttpsRadioButton.AutoSize = true;
            this.subHttpsRadioButton.Checked = true;
            this.subHttpsRadioButton.Location = new System.Drawing.Point(192, 38);
            this.subHttpsRadioButton.Name = "subHttpsRadioButton";
            this.subHttpsRadioButton.Size = new System.Drawing.Size(49, 16);
            this.subHttpsRadioButton.TabIndex = 10;
            this.subHttpsRadioButton.TabStop = true;
            this.subHttpsRadioButton.Text = "https";
            this.subHttpsRadioButton.UseVisualStyleBackColor = true;
            this.subHttpsRadioButton.CheckedChanged += new System.EventHandler(this.UseSslChangedHandler);
            // 
            // subHttpRadioButton
            // 
            this.subHttpRadioButton.AutoSize = true;
            this.subHttpRadioButton.Location = new System.Drawing.Point(257, 38);
            this.subHttpRadioButton.Name = "subHttpRadioButton";
            this.subHttpRadioButton.Size = new System.Drawing.Size(43, 16);
            this.subHttpRadioButton.TabIndex = 11;
            this.subHttpRadioButton.TabStop = true;
            this.subHttpRadioButton.Text = "http";
            this.subHttpRadioButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(182, 155);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 12;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(263, 155);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 13;
            this.cancelButton.Text = "キャンセル";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.serverLabel);
            this.mainPanel.Controls.Add(this.serverTextBox);
            this.mainPanel.Controls.Add(this.portTextBox);
            this.mainPanel.Controls.Add(this.portLabel);
            this.mainPanel.Controls.Add(this.httpsRadioButton);
            this.mainPanel.Controls.Add(this.httpRadioButton);
            this.mainPanel.Location = new System.Drawing.Point(0, 0);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new System.Drawing.Size(350, 70);
            this.mainPanel.TabIndex = 14;
            // 
            // subPanel
            // 
            this.subPanel.Controls.Add(this.subServerLabel);
            this.subPanel.Controls.Add(this.subServerTextBox);
            this.subPanel.Controls.Add(this.subHttpRadioButton);
            this.subPanel.Controls.Add(this.subPortTextBox);
            this.subPanel.Controls.Add(this.subHttpsRadioButton);
            this.subPanel.Controls.Add(this.subPortLabel);
            this.subPanel.Location = new System.Drawing.Point(0, 70);
            this.subPanel.Name = "subPanel";
            this.subPanel.Size = new System.Drawing.Size(350, 70);
            this.subPanel.TabIndex = 15;
            // 
            // LoginServerDialog
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(350, 190);
            this.Controls.Add(this.subPanel);
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoginServerDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "設定";
            this.Load += new System.EventHandler(this.LoginServerDialog_Load);
            this.mainPanel.ResumeLayout(false);
            this.mainPanel.PerformLayout();
            this.subPanel.ResumeLayout(false);
            this.subPanel.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        #region property

        public string Server {
            get {
                return serverTextBox.Text;
            }
            set {
                serverTextBox.Text = value;
            }
        }

        /// <summary>
        /// Non-numeric text reads as 0, which InvalidPort rejects; setting an out-of-range value
        /// clears the box rather than showing it.
        /// </summary>
        public int Port {
            get {
                int port;
                if (!int.TryParse(portTextBox.Text, out port)) {
                    return 0;
                }
                return port;
            }
            set {
                if (InvalidPort(value)) {
                    portTextBox.Text = string.Empty;
                    return;
                }
                portTextBox.Text = string.Format("{0}", value);
            }
        }

        /// <summary>
        /// The two radio buttons share a panel, so checking http unchecks https and the getter only
        /// needs the https state.
        /// </summary>
        public bool UseSsl {
            get {
                return httpsRadioButton.Checked;
            }
            set {
                if (value) {
                    httpsRadioButton.Checked = true;
                } else {
                    httpRadioButton.Checked = true;
                }
            }
        }

        public string SubServer {
            get {
                return subServerTextBox.Text;
            }
            set {
                subServerTextBox.Text = value;
            }
        }

        public int SubPort {
            get {
                int port;
                if (!int.TryParse(subPortTextBox.Text, out port)) {
                    return 0;
                }
                return port;
            }
            set {
                if (InvalidPort(value)) {
                    subPortTextBox.Text = string.Empty;
                    return;
                }
                subPortTextBox.Text = string.Format("{0}", value);
            }
        }

        public bool SubUseSsl {
            get {
                return subHttpsRadioButton.Checked;
            }
            set {
                if (value) {
                    subHttpsRadioButton.Checked = true;
                } else {
                    subHttpRadioButton.Checked = true;
                }
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Runs inside the constructor before the form has a handle, so UseSslChangedHandler
        /// ignores the radio changes made here and the loaded ports are kept.
        /// </summary>
        private void LoadSettings() {
            this.Server = settings.LoginServer;
            this.Port = settings.LoginPort;
            this.UseSsl = settings.LoginUseSsl;
            this.SubServer = settings.SubLoginServer;
            this.SubPort = settings.SubLoginPort;
            this.SubUseSsl = settings.SubLoginUseSsl;
            // A value equal to the empty text raises no TextChanged, so validate once here.
            ServerChangedHandler(this, EventArgs.Empty);

            if (String.IsNullOrEmpty(settings.SubLoginServer)) {
                subPanel.Visible = false;
                subPanel.Enabled = false;
                // Shrinks the form by the panel's 70 pixels; the OK and Cancel buttons are
                // anchored bottom-right so they move up with the edge.
                this.Height -= subPanel.Height;
            }
        }

        private void SaveSettings() {
            settings.LoginServer = this.Server;
            settings.LoginPort = this.Port;
            settings.LoginUseSsl = this.UseSsl;
            // A disabled parent makes the child report Enabled as false, so when the sub panel was
            // hidden at load the stored sub server values are left untouched.
            if (subServerTextBox.Enabled) {
                settings.SubLoginServer = this.SubServer;
                settings.SubLoginPort = this.SubPort;
                settings.SubLoginUseSsl = this.SubUseSsl;
            }
            settings.Save();
        }

        /// <summary>
        /// Valid ports are 1 through IPEndPoint.MaxPort (65535): 443 passes, while 0 from
        /// unparsable text or 70000 fails.
        /// </summary>
        private bool InvalidPort(int port) {
            return port <= 0 || port > IPEndPoint.MaxPort;
        }

        #endregion

        #region overrides

        /// <summary>
        /// Enter in the host box moves focus to the next control instead of triggering AcceptButton
        /// and closing the dialog.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData) {
            if(keyData == Keys.Enter && this.ActiveControl == serverTextBox) {
                this.SelectNextControl(this.ActiveControl, true, true, true, true);
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// base.OnFormClosing raises FormClosing first so any handler can cancel; settings are
        /// saved only when the close goes ahead with DialogResult OK.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e) {
            base.OnFormClosing(e);

            if (e.Cancel) return;

            if (this.DialogResult == System.Windows.Forms.DialogResult.OK) {
                SaveSettings();
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region handlers

        /// <summary>
        /// OK is disabled first and re-enabled only if every check passes, so any early return
        /// leaves it off; CheckHostName accepts DNS names and IP addresses.
        /// </summary>
        private void ServerChangedHandler(object sender, EventArgs e) {
            okButton.Enabled = false;
            // サーバー
            if (String.IsNullOrEmpty(Server)) return;
            if (Uri.CheckHostName(Server) == UriHostNameType.Unknown) return;
            if (InvalidPort(Port)) return;

            // サブサーバー
            if (!String.IsNullOrEmpty(SubServer)) {
                // An empty sub server skips these checks, so the sub host and port are validated
                // only when a sub host is entered.
                if (Uri.CheckHostName(SubServer) == UriHostNameType.Unknown) return;
                if (InvalidPort(SubPort)) return;
            }

            okButton.Enabled = true;
        }

        private void UseSslChangedHandler(object sender, EventArgs e) {
            // Skips changes made while the dialog is not shown, such as those from LoadSettings,
            // so only a user's click resets the port.
            if (!this.IsHandleCreated || !this.Visible) return;

            // Only the https buttons are wired here; clicking http unchecks https, which raises
            // this handler with Checked false and sets port 80.
            var rb = sender as RadioButton;
            if (rb != null) {
                if (rb == httpsRadioButton) {
                    if (rb.Checked) {
                        this.Port = 443;
                    } else {
                        this.Port = 80;
                    }
                } else if (rb == subHttpsRadioButton) {
                    if (rb.Checked) {
                        this.SubPort = 443;
                    } else {
                        this.SubPort = 80;
                    }
                }
            }
        }

        #endregion

        private void LoginServerDialog_Load(object sender, EventArgs e) {

        }
    }
}
