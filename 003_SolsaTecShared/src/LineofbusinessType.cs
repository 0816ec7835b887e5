namespace SolsaTec.Shared
{
    public enum LineOfBusinessType
    {
        Annuity = 1,
        Life = 2,
        // Other names the report pages use for the same two lines of business.
        FinancialProducts = Annuity,
        LifeSales = Annuity,
        AnnuityLOB = Annuity,
        LifeInsurance = Life,
        Medical = Life,
        LIFE = Life,
    }
}
