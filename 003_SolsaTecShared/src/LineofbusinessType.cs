namespace SolsaTec.Shared
{
    public enum LineOfBusinessType
    {
        Annuity = 1,
        Life = 2,
    }
}
