/*
 * Holds the display name and link address of one card item.
 */
namespace SolsaTec.Client.Pages.AldaLor
{
    public class PortfolioLinkCardItemModel
    {
        public string Name { get; set; }
        public string Link { get; set; }
    }
}
