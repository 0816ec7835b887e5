/*
 * Plain data holder for one training content item: its content type, header, heading, description,
 * iconType string and an optional nested button.
 */
namespace SolsaTec.Client.Pages.Training.Models;

public class LowerContentItem
{
    public string TypeOfContent { get; set; }
    public string Header{ get; set; }
    public string HeadingText { get; set; }
    public string DescriptionText { get; set; }
    public string iconType { get; set; }
    public LowerContentItemButton ItemButton { get; set; }
}
