/*
 * Declares three size choices that the button components map onto MudBlazor sizes.
 */
namespace SolsaTec.Shared.Components.Buttons
{
    public enum BusinessBuilderSizeOptions
    {
        Small,
        Medium,
        Large
    }
}
