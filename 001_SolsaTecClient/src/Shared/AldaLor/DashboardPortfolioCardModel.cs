/*
 * Plain data for one dashboard portfolio card: name, image and its classes, link and description.
 */
namespace SolsaTec.Client.Shared.AldaLor
{
    public class DashboardPortfolioCardModel
    {
        public string PortfolioName { get; set; }
        public string ImageUrl { get; set; }
        public string Url { get; set; }
        public string ImageClasses { get; set; }
        public string Description { get; set; }
    }
}
