namespace SolsaTec.Shared.Helpers
{
    /// <summary>
    /// Knows which wholesalers are demo tenants (registered when their configuration loads), so services can answer
    /// them with sample data.
    /// </summary>
    public static class TenantTypeHelper
    {
        private static readonly HashSet<string> DemoWholesalerIds = new(StringComparer.OrdinalIgnoreCase);

        public static void Register(ClientConfigurationViewModel configuration)
        {
            if (configuration?.IsDemo() == true) DemoWholesalerIds.Add(configuration.WholesalerId);
        }

        public static bool IsDemo(string wholesalerId) => wholesalerId != null && DemoWholesalerIds.Contains(wholesalerId);
    }
}
