/*
 * Names Power BI reports by fixed integers 38 to 46, each set explicitly so reordering members
 * keeps every value.
 */
namespace SolsaTec.Shared.Enums
{
    public enum PowerBiReports
    {
        TPR = 38,
        KPI = 39,
        DEMO_TPR = 40,
        DEMO_KPI = 41,
        WHOLESALER_SCORECARD = 42,
        WHOLESALER_PBI_REPORT = 43,
        AGENT_PBI_REPORT = 44,
        DEMO_WHOLESALER_PBI_REPORT = 45,
        DEMO_AGENT_PBI_REPORT = 46
    }
}
