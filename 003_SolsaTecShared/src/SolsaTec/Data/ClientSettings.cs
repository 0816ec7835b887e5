/*
 * Three enumerations of client setting categories and types, each starting at 1, so the default
 * value 0 matches no named member. Later members count up by one in declaration order, so
 * inserting or reordering a member renumbers every member after it.
 */
namespace SolsaTec.Data
{
    public enum ClientSettingCategory
    {
        Annuity = 1,
        EApp,
        Life,
    }

    public enum ClientSettingType
    {
        /// <summary>
        /// AgentOverview is 1, AnnuityRateWatchLink is 2, AnnuitySpecsLink is 3, and so on down the
        /// list.
        /// </summary>
        AgentOverview = 1, AnnuityRateWatchLink, AnnuitySpecsLink, AnnuityStatusUpdatesReport, BusinessOverview,
        BusinessPlanDashboard, CaseNote, CaseNotes, CommissionStatement, ComplianceMaterials, ContractStatusUpdatesReport,
        ContractingComments, Contracts, EnableContractingAgentCommentView, EnsightPresentationLink, EnsightPresentationTool,
        EnsightQuoteLink, EnsightTool, FexLink, Firelight, FirelightRoleBased, FirelightWholesaler, FirelightWriteNow,
        IPipelineFormsLink, IPipelineNeedsAnalysisLink, IPipelineProductsLink, ImportantUpdates, InforceLifeBusinessReport,
        IssuedAnnuityBusinessReport, JourneyGuideDemoLink, JourneyGuideLink, Kpis, LifePipeQuoteLink, LifeStatusReport,
        MarketingMaterials, PersonalBusiness, ProductionReport, ProvideFeedback, RecruitingDemoSite, ShowFeedbackFormLink,
        TrainingMaterials, WholesalerFirelight, WinflexLink,
    }

    public enum ClientConfigurationSettingTypes
    {
        CaseNotificationEmail = 1, EnableTrainingSSO, IGO, ManasMarketingMaterialsEnabled, SalesToolsIGo,
        TrainingMaterialsAllowSso1Tenants, Trainings, UseBiComplianceMaterials, gaid,
    }
}
