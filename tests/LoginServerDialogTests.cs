/*
 * Drives LoginServerDialog against real per-user settings. Each test saves known values with
 * Store, opens a dialog on a fresh Settings, acts on it while it is shown, then reads a new
 * Settings to see what OK or Cancel persisted. All tests share one user settings store, so
 * parallel runs are turned off; otherwise one test's Save could land between another test's Store
 * and its read-back.
 */
using System;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RebroLauncher.Tests {
    public class LoginServerDialogTests {
        #region helpers

        /// <summary>
        /// Saving is what lets a Settings created later load these values instead of the defaults.
        /// </summary>
        private static void Store(string server, int port, bool useSsl, string subServer, int subPort, bool subUseSsl) {
            var settings = new LicenseManager.Settings();
            settings.LoginServer = server;
            settings.LoginPort = port;
            settings.LoginUseSsl = useSsl;
            settings.SubLoginServer = subServer;
            settings.SubLoginPort = subPort;
            settings.SubLoginUseSsl = subUseSsl;
            settings.Save();
        }

        /// <summary>
        /// Shows the dialog modally as the program does, runs whenShown once it is on screen and
        /// closes it with OK or Cancel; a disabled OK leaves the dialog cancelled.
        /// </summary>
        private static void Show(LoginServerDialog dialog, Action whenShown, bool ok) {
            // A failed assertion is held here and rethrown after ShowDialog returns, so the dialog
            // is still closed and the failure comes from the test method.
            Exception error = null;
            dialog.Shown += (s, e) => {
                try {
                    whenShown();
                } catch (Exception ex) {
                    error = ex;
                }
                (ok ? dialog.AcceptButton : dialog.CancelButton).PerformClick();
                if (dialog.DialogResult == DialogResult.None) {
                    // Setting DialogResult on a modal form is what closes it.
                    dialog.DialogResult = DialogResult.Cancel;
                }
            };
            dialog.ShowDialog();
            if (error != null) {
                throw error;
            }
        }

        #endregion

        [Fact]
        public void ShowsTheSavedSettingsAndOkPersistsTheChanges() {
            Store("main.example", 8443, true, "sub.example", 8444, false);

            var dialog = new LoginServerDialog(new LicenseManager.Settings());
            Show(dialog, () => {
                Assert.Equal("main.example", dialog.Server);
                Assert.Equal(8443, dialog.Port);
                Assert.True(dialog.UseSsl);
                Assert.Equal("sub.example", dialog.SubServer);
                Assert.Equal(8444, dialog.SubPort);
                Assert.False(dialog.SubUseSsl);

                dialog.Server = "192.168.0.10";
                dialog.Port = 8080;
                dialog.SubServer = "backup.example";
            }, true);

            // A new instance reads back what OK saved; SubLoginPort stays 8444 because the test
            // never changed it.
            var saved = new LicenseManager.Settings();
            Assert.Equal(DialogResult.OK, dialog.DialogResult);
            Assert.Equal("192.168.0.10", saved.LoginServer);
            Assert.Equal(8080, saved.LoginPort);
            Assert.Equal("backup.example", saved.SubLoginServer);
            Assert.Equal(8444, saved.SubLoginPort);
        }

        [Fact]
        public void CancelSavesNothing() {
            Store("main.example", 8443, true, "", 443, true);

            var dialog = new LoginServerDialog(new LicenseManager.Settings());
            Show(dialog, () => {
                dialog.Server = "other.example";
                dialog.Port = 9000;
            }, false);

            var saved = new LicenseManager.Settings();
            Assert.Equal("main.example", saved.LoginServer);
            Assert.Equal(8443, saved.LoginPort);
        }

        [Fact]
        public void OkIsEnabledOnlyForAValidHostAndPort() {
            Store("main.example", 443, true, "sub.example", 443, true);

            var dialog = new LoginServerDialog(new LicenseManager.Settings());
            // The dialog is never shown here, so OK's Enabled state must follow each property
            // change as it is made.
            Button ok = (Button)dialog.AcceptButton;
            Assert.True(ok.Enabled);

            dialog.Server = "bad host";
            Assert.False(ok.Enabled);
            dialog.Server = "";
            Assert.False(ok.Enabled);
            dialog.Server = "10.0.0.1";
            // Port 0 is rejected and 65535 accepted; below, 65536 is rejected for the sub port.
            dialog.Port = 0;
            Assert.False(ok.Enabled);
            dialog.Port = 65535;
            Assert.True(ok.Enabled);

            dialog.SubServer = "bad host";
            Assert.False(ok.Enabled);
            dialog.SubServer = "sub.example";
            dialog.SubPort = 65536;
            Assert.False(ok.Enabled);
            // An empty sub server stops the sub fields from being checked, so the out-of-range
            // SubPort of 65536 no longer disables OK.
            dialog.SubServer = "";
            Assert.True(ok.Enabled);
        }

        [Fact]
        public void WithoutASavedSubServerThePanelIsHiddenAndOkKeepsTheStoredSubValues() {
            Store("main.example", 443, true, "sub.example", 8444, false);
            var full = new LoginServerDialog(new LicenseManager.Settings());
            // full was built while a sub server was saved, so its height includes the sub panel;
            // the store is then overwritten with an empty sub server.
            Store("main.example", 443, true, "", 8444, false);

            var dialog = new LoginServerDialog(new LicenseManager.Settings());
            Control subPanel = dialog.Controls["subPanel"];
            Assert.Equal(full.Height - subPanel.Height, dialog.Height);
            Show(dialog, () => {
                Assert.False(subPanel.Visible);

                // These edits to hidden fields are dropped on OK; the saved values stay at 8444
                // and false.
                dialog.SubPort = 9000;
                dialog.SubUseSsl = true;
            }, true);

            var saved = new LicenseManager.Settings();
            Assert.Equal(DialogResult.OK, dialog.DialogResult);
            Assert.Equal(8444, saved.SubLoginPort);
            Assert.False(saved.SubLoginUseSsl);
        }

        [Fact]
        public void ChoosingHttpsOrHttpSetsThePortOnceShown() {
            // The stored 8443 with SSL off must appear unchanged; only a later change of the SSL
            // choice rewrites the port.
            Store("main.example", 8443, false, "sub.example", 8444, true);

            var dialog = new LoginServerDialog(new LicenseManager.Settings());
            Show(dialog, () => {
                Assert.Equal(8443, dialog.Port);

                // Turning SSL on sets 443 and turning it off sets 80, for the main and the sub
                // port alike; Cancel then keeps these edits from being saved.
                dialog.UseSsl = true;
                Assert.Equal(443, dialog.Port);
                dialog.UseSsl = false;
                Assert.Equal(80, dialog.Port);
                dialog.SubUseSsl = false;
                Assert.Equal(80, dialog.SubPort);
            }, false);
        }
    }
}
