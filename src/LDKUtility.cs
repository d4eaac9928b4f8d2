/*
 * Checks HASP hardware-key licenses for a feature ID and reads data from the key. Each public
 * method builds a new Hasp for the feature, logs in with the shared vendor code, queries it, and
 * logs out before returning, so no session outlives a call. Login status decides most results: a
 * failed login means "no license", except the TooManyUsers status, which two methods count as a
 * license. IsBorrowing also asks for session XML and parses it, and GetSerialNumber reads an
 * integer from the key's read-only file.
 */
using Aladdin.HASP;
using System.Xml;

namespace RebroLauncher {
    internal class LDKUtility {
        #region member

        /// <summary>
        /// Passed to every Login call in this class; a login with a vendor code the key does not
        /// accept fails, and each method then takes its failure path.
        /// </summary>
        private const string vendorCode = "YOUR_VENDOR_CODE";

        #endregion

        #region methods

        /// <summary>
        /// True only when login succeeds; any other status, TooManyUsers included, returns false
        /// with no logout because no session was opened.
        /// </summary>
        public static bool HasLicense(int featureID) {
            Hasp hasp = new Hasp(HaspFeature.FromFeature(featureID));

            HaspStatus ret = hasp.Login(vendorCode);
            if (ret != HaspStatus.StatusOk) {
                return false;
            }

            hasp.Logout();

            return true;
        }

        /// <summary>
        /// Like HasLicense, but also counts a feature whose concurrent-user limit is reached as
        /// licensed, and reports the login status through errMsg.
        /// </summary>
        public static bool HasLicenseIncludeTooManyUsers(int featureID, ref string errMsg) {
            Hasp hasp = new Hasp(HaspFeature.FromFeature(featureID));

            HaspStatus ret = hasp.Login(vendorCode);
            // Filled in before the status is checked, so the caller gets the status name and its
            // numeric code even on success.
            errMsg = string.Format("{0}({1})", ret.ToString(), (int)ret);
            if (ret != HaspStatus.StatusOk) {
                // A failed login still yields true when the only problem is the user limit, so
                // callers can tell "licensed but busy" from "not licensed".
                return ret == HaspStatus.TooManyUsers;
            }

            hasp.Logout();

            return true;
        }

        /// <summary>
        /// Convenience overload for callers that do not need the status text; the local errMsg is
        /// discarded.
        /// </summary>
        public static bool HasLicenseIncludeTooManyUsers(int featureID) {
            string errMsg = null;
            
            return HasLicenseIncludeTooManyUsers(featureID, ref errMsg);
        }

        /// <summary>
        /// True only when login fails with TooManyUsers; a successful login logs out and returns
        /// false, and any other failure also returns false.
        /// </summary>
        public static bool IsTooManyUsers(int featureID) {
            Hasp hasp = new Hasp(HaspFeature.FromFeature(featureID));
            HaspStatus ret = hasp.Login(vendorCode);
            if (ret != HaspStatus.StatusOk) {
                return ret == HaspStatus.TooManyUsers;
            }

            hasp.Logout();
            return false;
        }

        /// <summary>
        /// Returns true only when both checks pass: the license has a numeric maxlogins limit, and
        /// the license is either trial with numeric time_start and total_time or expiration with a
        /// numeric exp_date.
        /// </summary>
        public static bool IsBorrowing(int featureID) {

            Hasp hasp = new Hasp(HaspFeature.FromFeature(featureID));

            HaspStatus ret = hasp.Login(vendorCode);
            if (ret != HaspStatus.StatusOk) {
                return false;
            }

            bool hasMaxLogins = false;
            bool hasTrialExpiryEvent = false;
            string info = null;

            // First query uses the library's standard session-info format; it is read only for the
            // maxlogins element.
            ret = hasp.GetSessionInfo(Hasp.SessionInfo, ref info);
            string trialString = null;
            

            if (ret == HaspStatus.StatusOk) {
                XmlDocument xdoc = new XmlDocument();
                xdoc.LoadXml(info);

                XmlElement xroot = xdoc.DocumentElement;

                if (xroot != null) {
                    // maxlogins
                    XmlNodeList nodeMaxLogins = xroot.GetElementsByTagName("maxlogins");
                    if (nodeMaxLogins != null) {
                        if (nodeMaxLogins.Count > 0) {
                            // "unlimited" leaves hasMaxLogins false; any other text must parse as
                            // an int, so "5" sets it and an empty or non-numeric value does not.
                            if (nodeMaxLogins[0].InnerText != "unlimited") {
                                int logins = 0;
                                hasMaxLogins = int.TryParse(nodeMaxLogins[0].InnerText, out logins);
                            }
                        }
                    }
                }
                // Custom format asking for each feature's id and license details plus the key's id
                // and type; the license_type, time_start, total_time and exp_date elements read
                // below are taken from this reply.
                string trialFormat = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?><haspformat root=\"hasp_info\">    <feature>        <attribute name=\"id\" />        <element name=\"license\" />        <hasp>          <attribute name=\"id\" />          <attribute name=\"type\" />        </hasp>    </feature></haspformat>";
                trialString = null;
                ret = hasp.GetSessionInfo(trialFormat, ref trialString);
                if (ret == HaspStatus.StatusOk) {
                    XmlDocument xtrialDoc = new XmlDocument();
                    xtrialDoc.LoadXml(trialString);

                    XmlElement xfeature = xtrialDoc.DocumentElement;
                    if (xfeature != null) {
                        XmlNodeList nodeType = xfeature.GetElementsByTagName("license_type");
                        if (nodeType != null && nodeType.Count > 0) {
                            //試用時間が期限切れになっているか
                            if (nodeType[0].InnerText == "trial") {
                                XmlNodeList nodeStart = xfeature.GetElementsByTagName("time_start");
                                if (nodeStart != null && nodeStart.Count > 0 && !string.IsNullOrEmpty(nodeStart[0].InnerText)) {
                                    ulong dummy = 0;
                                    if (ulong.TryParse(nodeStart[0].InnerText, out dummy)) {
                                        XmlNodeList nodeEnd = xfeature.GetElementsByTagName("total_time");
                                        if (nodeEnd != null && nodeEnd.Count > 0 && !string.IsNullOrEmpty(nodeEnd[0].InnerText)) {
                                            ulong dummy1 = 0;
                                            if (ulong.TryParse(nodeEnd[0].InnerText, out dummy1)) {
                                                hasTrialExpiryEvent = true;
                                            }
                                        }
                                    }
                                }
                            } else if (nodeType[0].InnerText == "expiration") {
                                // Perpetual or other license types fall through both branches and
                                // leave hasTrialExpiryEvent false.
                                XmlNodeList nodeEnd = xfeature.GetElementsByTagName("exp_date");
                                if (nodeEnd != null && nodeEnd.Count > 0 && !string.IsNullOrEmpty(nodeEnd[0].InnerText)) {
                                    ulong dummy = 0;
                                    if (ulong.TryParse(nodeEnd[0].InnerText, out dummy)) {
                                        hasTrialExpiryEvent = true;
                                    }
                                }
                            }
                        }
                    }

                }
            }

            hasp.Logout();

            return (hasMaxLogins && hasTrialExpiryEvent) ? true : false;
        }

        /// <summary>
        /// Returns 0 for every failure, whether login or read, so 0 cannot be told apart from a
        /// stored serial of 0.
        /// </summary>
        public static int GetSerialNumber(int featureID) {
            Hasp hasp = new Hasp(HaspFeature.FromFeature(featureID));

            HaspStatus ret = hasp.Login(vendorCode);
            if (ret != HaspStatus.StatusOk) {
                return 0;
            }

            HaspFile file = hasp.GetFile(HaspFileId.ReadOnly);
            // Reads from the start of the read-only file; the int read takes the first bytes
            // there.
            file.FilePos = 0;
            int serialNo = 0;
            ret = file.Read(ref serialNo);
            if (ret != HaspStatus.StatusOk) {
                serialNo = 0;
            }

            hasp.Logout();

            return serialNo;
        }

        #endregion
    }
}
