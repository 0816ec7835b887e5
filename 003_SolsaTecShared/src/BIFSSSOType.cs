using System.ComponentModel.DataAnnotations;

namespace SolsaTec.Shared
{
    public enum BIFSSSOType
    {
        [Display(Name = "Schwab")]
        SCHWAB,
        [Display(Name = "Pershing")]
        PERSHING,
        [Display(Name = "Gentech")]
        GENTECH,
        [Display(Name = "Docupace")]
        DOCUPACE,
        [Display(Name = "Red Oak")]
        REDOAK,
        [Display(Name = "Quest CE")]
        QUESTCE,
        [Display(Name = "BlackDiamond")]
        BLACKDIAMOND,
        [Display(Name = "WOVE")]
        WOVE
    }
}
