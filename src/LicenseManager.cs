/*
 * Per-user settings for a main and a sub login server, each with a host, a port and an SSL flag.
 * Each property reads and writes the ApplicationSettingsBase indexer under a key equal to its own
 * name, because the setting is defined under that property name. A new instance loads the last
 * saved values, or the defaults below for a user who has saved nothing.
 */
using System.Configuration;

namespace RebroLauncher {
    public class LicenseManager {
        #region inner class

        /// <summary>
        /// The login server settings, kept per user; Save() comes from ApplicationSettingsBase.
        /// </summary>
        public class Settings : ApplicationSettingsBase {
            /// <summary>
            /// Empty by default, so a user who has never saved a main host starts with no server at
            /// all.
            /// </summary>
            [UserScopedSetting]
            [DefaultSettingValue("")]
            public string LoginServer {
                get {
                    return (string)this["LoginServer"];
                }
                set {
                    this["LoginServer"] = value;
                }
            }

            /// <summary>
            /// Defaults to 443, the HTTPS port, which matches the True default of LoginUseSsl.
            /// </summary>
            [UserScopedSetting]
            [DefaultSettingValue("443")]
            public int LoginPort {
                get {
                    return (int)this["LoginPort"];
                }
                set {
                    this["LoginPort"] = value;
                }
            }

            [UserScopedSetting]
            [DefaultSettingValue("True")]
            public bool LoginUseSsl {
                get {
                    return (bool)this["LoginUseSsl"];
                }
                set {
                    this["LoginUseSsl"] = value;
                }
            }

            /// <summary>
            /// Empty by default; the dialog tests show that an empty sub server hides the sub
            /// panel, and OK then leaves the stored sub port and SSL flag unchanged.
            /// </summary>
            [UserScopedSetting]
            [DefaultSettingValue("")]
            public string SubLoginServer {
                get {
                    return (string)this["SubLoginServer"];
                }
                set {
                    this["SubLoginServer"] = value;
                }
            }

            /// <summary>
            /// Stored as an int; the dialog tests expect an allowed range of 1 to 65535.
            /// </summary>
            [UserScopedSetting]
            [DefaultSettingValue("443")]
            public int SubLoginPort {
                get {
                    return (int)this["SubLoginPort"];
                }
                set {
                    this["SubLoginPort"] = value;
                }
            }

            [UserScopedSetting]
            [DefaultSettingValue("True")]
            public bool SubLoginUseSsl {
                get {
                    return (bool)this["SubLoginUseSsl"];
                }
                set {
                    this["SubLoginUseSsl"] = value;
                }
            }
        }

        #endregion
    }
}
