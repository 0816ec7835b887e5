/*
 * Enumerates the single sign-on targets, each upper-case member carrying a Display label and
 * followed by aliases that share its integer value, so any alias compares equal to its canonical
 * member.
 */
using System.ComponentModel.DataAnnotations;

namespace SolsaTec.Shared
{
    public enum BIFSSSOType
    {
        [Display(Name = "Schwab")]
        SCHWAB,
        Schwab = SCHWAB,
        SchwabSSO = SCHWAB,
        [Display(Name = "Pershing")]
        PERSHING,
        Pershing = PERSHING,
        Netxinvestor = PERSHING,
        [Display(Name = "Gentech")]
        GENTECH,
        Gentech = GENTECH,
        [Display(Name = "Docupace")]
        DOCUPACE,
        Docupace = DOCUPACE,
        BrokersFinancial = DOCUPACE,
        [Display(Name = "Red Oak")]
        REDOAK,
        RedOak = REDOAK,
        RedOakSSO = REDOAK,
        [Display(Name = "Quest CE")]
        QUESTCE,
        QuestCE = QUESTCE,
        QuestCESSO = QUESTCE,
        [Display(Name = "BlackDiamond")]
        BLACKDIAMOND,
        BlackDiamond = BLACKDIAMOND,
        [Display(Name = "WOVE")]
        WOVE,
        Wove = WOVE,
        Woven = WOVE,
        /// <summary>
        /// With no Display name, DiscountCommissions takes the value after WOVE (7), so it is 8 and
        /// VEO is 9.
        /// </summary>
        DiscountCommissions,
        VEO
    }
}
