/*
 * Pairs a Class string with the OnclickOptions object that holds the button's click settings.
 */
namespace SolsaTec.Client.Pages.Training.Models;

public class LowerContentItemButton
{
    public string Class { get; set; }
    public LowerContentItemButtonOnclickOptions OnclickOptions { get; set; }
}
