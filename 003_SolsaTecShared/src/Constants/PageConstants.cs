/*
 * Keeps the application's page paths as string constants, so code can refer to a route by name
 * instead of repeating the literal. Values with braces are route templates rather than URLs: a
 * {name} placeholder must be filled in before navigating, a trailing ? makes that segment
 * optional, and :int accepts only integer text.
 */
namespace SolsaTec.Shared.Constants
{
    public static class PageConstants
    {
        public const string Dashboard = "/";
        public const string AccelerateTrainingMaterials = "/accelerate/training_materials";
        public const string AdminCommissionCarriersAdministration = "/admin/commission-carriers-administration";
        public const string AdminComplianceMaterialsAdministration = "/admin/compliance-materials-administration";
        public const string AdminMarketingMaterialsAdministration = "/admin/marketing-materials-administration";
        public const string AdminPublishNotifications = "/admin/publish-notifications";
        public const string AdminRolesAndPermissions = "/admin/roles-and-permissions";
        public const string AdminSiteSettings = "/admin/site-settings";
        public const string AdminWholesalerSiteLogosAdministration = "/admin/wholesaler-site-logos-administration";
        public const string AdminWholesalerSitesAdministration = "/admin/wholesaler-sites-administration";
        public const string Alertdetails = "/alertdetails";
        /// <summary>
        /// Required parameter, e.g. /alertdetails/acme binds company to acme; the bare
        /// /alertdetails path is only matched by Alertdetails above.
        /// </summary>
        public const string AlertdetailsCompany = "/alertdetails/{company}";
        /// <summary>
        /// All three segments are required; /analytics/sales/summary/12 binds reportid to 12, while
        /// /analytics/sales/summary/x matches nothing because of the int constraint.
        /// </summary>
        public const string AnalyticsCategorypathReportpathReportid = "/analytics/{categorypath}/{reportpath}/{reportid:int}";
        public const string BffLogin = "/bff/login";
        public const string BffLoginfailed = "/bff/loginfailed";
        public const string BffLogout = "/bff/logout";
        public const string Bifsworkflow = "/bifsworkflow";
        public const string CommissionsCommissionStatements = "/commissions/commission-statements";
        public const string ComplianceMaterial = "/compliance/material";
        public const string ContractingContractStatusDetails = "/contracting/contract-status-details";
        public const string ContractingContractStatusList = "/contracting/contract-status-list";
        public const string ContractingContractStatusUpdates = "/contracting/contract-status-updates";
        public const string DevToken = "/dev/token";
        public const string Documents = "/documents";
        /// <summary>
        /// Both segments are optional, so /docupacesso, /docupacesso/a and /docupacesso/a/7 all
        /// match; an id can only be given after a context, since segments bind left to right.
        /// </summary>
        public const string DocupacessoContextId = "/docupacesso/{context?}/{id?}";
        public const string FinancialsBusinessplandashboard = "/financials/businessplandashboard";
        public const string FinancialsKpis = "/financials/kpis";
        public const string FinancialsTpr = "/financials/tpr";
        /// <summary>
        /// The single optional context segment lets both /gentechsso and /gentechsso/x match this
        /// template; RedoakssoContext and SchwabssoContext follow the same pattern.
        /// </summary>
        public const string GentechssoContext = "/gentechsso/{context?}";
        public const string Home = "/home";
        public const string ImportantUpdates = "/important-updates";
        public const string InformationPrivacyPolicy = "/information/privacy-policy";
        public const string InformationSupportCenter = "/information/support-center";
        public const string InformationTermsOfUse = "/information/terms-of-use";
        public const string MarketingMaterial = "/marketing/material";
        public const string MaterialsCompliance = "materials/compliance";
        public const string MaterialsImportantupdates = "/materials/importantupdates";
        public const string MaterialsMarketing = "materials/marketing";
        /// <summary>
        /// When this template is registered alongside MaterialsImportantupdates and
        /// MaterialsSupportcenter, those literal paths take precedence in ASP.NET Core and Blazor
        /// routing, so they never bind materialcategoryparam.
        /// </summary>
        public const string MaterialsMaterialcategoryparam = "/materials/{materialcategoryparam}";
        public const string MaterialsSupportcenter = "/materials/supportcenter";
        public const string MetricsNotificationMetrics = "/metrics/notification-metrics";
        public const string Pershingsso = "/pershingsso";
        public const string Profile = "/profile";
        public const string Questcesso = "/questcesso";
        public const string RedoakssoContext = "/redoaksso/{context?}";
        public const string ReportsAnnuityIssuedAnnuityBusiness = "/reports/annuity/issued-annuity-business";
        public const string ReportsAnnuityStatusUpdates = "reports/annuity/status-updates";
        /// <summary>
        /// Filling casetypeparam with life or annuity gives the paths of ReportsLifeStatusUpdates
        /// and ReportsAnnuityStatusUpdates, except that those two have no leading slash.
        /// </summary>
        public const string ReportsCasetypeparamStatusUpdates = "/reports/{casetypeparam}/status-updates";
        public const string ReportsContractStatusUpdates = "/reports/contract-status-updates";
        public const string ReportsInforceLifeBusiness = "/reports/inforce-life-business";
        public const string ReportsLifeStatusUpdates = "reports/life/status-updates";
        public const string RilaVul = "/rila-vul";
        public const string SalesToolsAnnuityAnnuityRateWatch = "/sales-tools/annuity/annuity-rate-watch";
        public const string SalesToolsAnnuityAnnuitySpecs = "/sales-tools/annuity/annuity-specs";
        public const string SalesToolsLifeFexQuote = "/sales-tools/life/fex-quote";
        public const string SchwabssoContext = "/schwabsso/{context?}";
        public const string Test = "/test";
        public const string UsersUserManagement = "/users/user-management";
        public const string WholesalerSites = "/wholesaler/sites";
    }
}
