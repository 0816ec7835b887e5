/*
 * Plain data holder: an isVisible flag plus strings for a video's title, link and content type, a
 * window title and internal text.
 */
namespace SolsaTec.Client.Pages.Training.Models;

public class LowerContentItemButtonOnclickOptions
{
    public bool isVisible { get; set; }
    public string VideoTitle { get; set; }
    public string VideoLink { get; set; }
    public string ContentType { get; set; }
    public string WindowTitle { get; set; }
    public string InternalText { get; set; }
}
