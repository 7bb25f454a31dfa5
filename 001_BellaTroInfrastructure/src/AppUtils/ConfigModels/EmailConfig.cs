/*
 * Email sender and subject settings from appSettings keys "Email.<property>", plus a derived
 * signature.
 */
namespace BellaTro.Infrastructure.AppUtils.ConfigModels
{
    public class EmailConfig
    {
        public string NoReplyEmailAddress { get; set; }

        public string NoReplyEmailName { get; set; }

        public string NoReplyEmailSignatureFormat { get; set; }

        /// <summary>
        /// Recomputed on every read by putting the address into the format's {0}; it is read-only,
        /// so the loader skips it, and a null format makes string.Format throw.
        /// </summary>
        public string NoReplySignature { get { return string.Format(NoReplyEmailSignatureFormat, NoReplyEmailAddress); } }

        public string AccountRegistrationSubject { get; set; }

        public string PasswordResetSubject { get; set; }

        public string RegisterUserSubject { get; set; }

        public string SpreadsheetExcelReportCompletedSubject { get; set; }
    }
}
