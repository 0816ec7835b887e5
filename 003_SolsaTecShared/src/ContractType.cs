namespace SolsaTec.Shared
{
    public enum ContractType
    {
        Agent,
        Agency
    }
}
