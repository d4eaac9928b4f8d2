/*
 * Loads the saved per-user login settings and shows the dialog that edits them modally; the
 * program ends once the dialog closes.
 */
using System;
using System.Windows.Forms;

namespace RebroLauncher {
    internal static class Program {
        [STAThread]
        static void Main() {
            Application.EnableVisualStyles();

            LicenseManager.Settings settings = new LicenseManager.Settings();
            new LoginServerDialog(settings).ShowDialog();
        }
    }
}
