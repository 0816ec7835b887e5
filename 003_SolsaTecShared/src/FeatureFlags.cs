/*
 * Names feature-flag keys, one string constant per flag. Callers use the string value, so renaming
 * a constant leaves the flag unchanged while editing a value points at a different key. Some
 * values repeat their constant names, such as GoogleAnalytics, but most differ, so search by the
 * value when tracing a flag.
 */
namespace SolsaTec.Shared
{
    public static class FeatureFlags
    {
        public const string TrainingMaterialsPhase2Internal = "TrainingMaterialsPhase2Internal";
        public const string ViewFirelightRoleBased = "ViewFirelightRoleBased";
        public const string NewSiteSettingsPage = "NewSiteSettingsPage";

        public const string GoogleAnalytics = "GoogleAnalytics";

        public const string CommissionsDatePicker = "BB-1995-commissions-date-picker";

        /// <summary>
        /// Mixes an underscore with hyphens, as does DocAttachmentText's value; copy such keys
        /// exactly rather than retyping them.
        /// </summary>
        public const string NewDashboardDatepicker = "BB-1994_New-Dashboard-Date-picker";

        public const string BB1844ContractStatusNPN = "BB1844ContractStatusNPN";

        public const string NewInforceLifeDatePicker = "BB-1996-Inforce-Life-Date-Picker";

        public const string NewNotificationMetricsDatePicker = "BB-1998-notification-report-date-picker";

        public const string NewDatePickerInforceAnnuity = "BB-1997-issued-annuity-date-picker";

        public const string PbiReportOnDashboard = "BB-2127-pbi-report-on-dashboard";

        public const string WholesalerListEnhancements = "BB-2135-InternalDashboardWholesalerList";

        public const string UseMudBlazorTrainingPage = "BB-1975-Swap-Training-To-MudBlazor";

        public const string DocAttachmentText = "BB-1782-Document_Attachment_Text";

        public const string PowerBiOutageMessage = "BB-2122-powerbi-outage-message";

        public const string NewDemoSupportFlyer = "BB-2154-New-Demo-Support-Flyer";

        public const string NewContractStatusOrdering = "CT-54-Change-Default-Sort-Order";

        public const string NewContractStatusStyling = "CT-55-Change-Alerted-Styling";

        public const string NewContractNav = "CT-65-Contracting-Menu";

        /// <summary>
        /// A separate key from NewContractNav even though its text begins the same way, so each
        /// flag is switched on its own.
        /// </summary>
        public const string NewContractNavPhase2 = "CT-65-Contracting-Menu-Phase-2";

        public const string ContractingListExport = "CT-92-Contracts-List-Export";

        /// <summary>
        /// Unlike the other keys this value is all lower case; copy it as written.
        /// </summary>
        public const string TestFlag = "ct-193-test-flag";

        public const string UserManagementMfaReset = "GARVOLIN-152-User-Management-MFA-Reset";
        public const string DisallowCrsForIasAdvisor = "GARVOLIN-416-Disallow-CRS-for-IASAdvisor";
        public const string AlertSummaryUpdateInterval = "GARVOLIN-429-Schwab-Alerts-Front-End-Update-Interval";

        public const string UseManagedSqlConnections = "BB-2277-BBClient-Managed-Sql-Connection";
    }
}
