/*
 * Turns a service fault code into one of four user API statuses, each an Enumeration value with a
 * matching display name. A null or empty code means Normal, the user-not-found code means
 * enrollment is needed, either passcode code means a one-time passcode is needed, and any other
 * code becomes OtherError.
 */
namespace SolsaTec.Shared {
    public class UserApiStatus : Enumeration {
        private const string NormalString = "Normal";
        private const string EnrollmentNeededString = "Enrollment Needed";
        private const string OtpNeededString = "One Time Passcode Needed";
        private const string ErrorOccurredString = "Error Occurred";

        private const string UserNotFoundFaultCode = "RRBI1503";
        private const string OneTimePasscodeFaultCode8 = "SEC-008";
        private const string OneTimePasscodeFaultCode10 = "SEC-010";

        public static readonly UserApiStatus Normal = new(0, NormalString);
        public static readonly UserApiStatus EnrollmentNeeded = new(1, EnrollmentNeededString);
        public static readonly UserApiStatus OtpNeeded = new(2, OtpNeededString);
        public static readonly UserApiStatus OtherError = new(3, ErrorOccurredString);

        private UserApiStatus(int value, string displayName) : base(value, displayName) {}
        /// <summary>
        /// The value and the name come from two separate switches, so a code added to one must be
        /// added to the other or the pair will disagree. For example, "SEC-010" gives value 2 with
        /// "One Time Passcode Needed".
        /// </summary>
        public UserApiStatus(string errorCode) : base(ComputeValue(errorCode), ComputeDisplayName(errorCode)) {}

        private static int ComputeValue(string errorCode) {
            if (string.IsNullOrEmpty(errorCode)) {
                return Normal.Value;
            }

            // Matching is exact and case-sensitive, so a lower-case "sec-008" becomes OtherError.
            return errorCode switch {
                UserNotFoundFaultCode => EnrollmentNeeded.Value,
                OneTimePasscodeFaultCode8 or OneTimePasscodeFaultCode10 => OtpNeeded.Value,
                _ => OtherError.Value,
            };
        }

        private static string ComputeDisplayName(string errorCode) {
            if (string.IsNullOrEmpty(errorCode)) {
                return NormalString;
            }

            return errorCode switch {
                UserNotFoundFaultCode => EnrollmentNeededString,
                OneTimePasscodeFaultCode8 or OneTimePasscodeFaultCode10 => OtpNeededString,
                _ => ErrorOccurredString,
            };
        }
    }
}
