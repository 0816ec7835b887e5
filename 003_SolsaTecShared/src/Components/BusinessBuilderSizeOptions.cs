namespace SolsaTec.Shared.Components
{
    public enum BusinessBuilderSizeOptions
    {
        Small,
        Medium,
        Large
    }
}
