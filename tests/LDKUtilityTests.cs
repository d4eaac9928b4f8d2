/*
 * Checks each LDKUtility query for one feature when the key refuses the login: none reports a
 * licence, too many users or borrowing, the serial number is 0, and the error text reads
 * KeyNotFound(2).
 */
using Xunit;

namespace RebroLauncher.Tests {
    public class LDKUtilityTests {
        [Fact]
        public void EveryQueryEndsOnNoLicenceWhenTheKeyRefusesTheLogin() {
            const int featureID = 1;
            string errMsg = null;

            Assert.False(LDKUtility.HasLicense(featureID));
            Assert.False(LDKUtility.HasLicenseIncludeTooManyUsers(featureID, ref errMsg));
            Assert.Equal("KeyNotFound(2)", errMsg);
            Assert.False(LDKUtility.HasLicenseIncludeTooManyUsers(featureID));
            Assert.False(LDKUtility.IsTooManyUsers(featureID));
            Assert.False(LDKUtility.IsBorrowing(featureID));
            Assert.Equal(0, LDKUtility.GetSerialNumber(featureID));
        }
    }
}
