/*
 * LifeSales, FinancialProducts and AnnuityLOB equal Annuity (1); LifeInsurance, Medical and LIFE
 * equal Life (2).
 */
namespace SolsaTec.Shared
{
    public enum LineOfBusinessType
    {
        Annuity = 1,
        Life = 2,
        FinancialProducts = Annuity,
        LifeSales = Annuity,
        AnnuityLOB = Annuity,
        LifeInsurance = Life,
        Medical = Life,
        LIFE = Life,
    }
}
