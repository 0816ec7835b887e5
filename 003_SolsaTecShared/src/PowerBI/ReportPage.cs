/*
 * Carries a report page's id and display name as plain strings.
 */
namespace SolsaTec.Shared.PowerBI
{
    public class ReportPage
    {
        public string PageId { get; set; }
        public string DisplayName { get; set; }
    }
}
