// Stand-in for the vendor's Aladdin.HASP licence key library, which no registry serves. The key
// and its licence server can't be had, so every login is refused with KeyNotFound and nothing
// that needs a login succeeds. Only the members that LDKUtility calls are here.
namespace Aladdin.HASP {
    public enum HaspStatus {
        StatusOk = 0,
        TooManyUsers = 1,
        KeyNotFound = 2
    }

    public enum HaspFileId {
        ReadOnly
    }

    public class HaspFeature {
        public static HaspFeature FromFeature(int feature) {
            return new HaspFeature();
        }
    }

    public class HaspFile {
        public int FilePos { get; set; }

        public HaspStatus Read(ref int value) {
            return HaspStatus.KeyNotFound;
        }
    }

    public class Hasp {
        public const string SessionInfo = "sessioninfo";

        public Hasp(HaspFeature feature) {
        }

        public HaspStatus Login(string vendorCode) {
            return HaspStatus.KeyNotFound;
        }

        public HaspStatus Logout() {
            return HaspStatus.KeyNotFound;
        }

        public HaspStatus GetSessionInfo(string format, ref string info) {
            return HaspStatus.KeyNotFound;
        }

        public HaspFile GetFile(HaspFileId fileId) {
            return new HaspFile();
        }
    }
}
