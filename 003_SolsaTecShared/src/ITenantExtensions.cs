/*
 * Both checks answer false for any tenant that is not a ClientConfigurationViewModel, null
 * included; otherwise they defer to its own methods.
 */
namespace SolsaTec.Shared
{
    public static class ITenantExtensions
    {
        public static bool IsGARVOLIN(this ITenantReference tenant) => tenant is ClientConfigurationViewModel c && c.IsGARVOLIN();

        public static bool IsInternal(this ITenantReference tenant) => tenant is ClientConfigurationViewModel c && c.IsInternal();
    }
}
