using BrokersFinancialApiGateway.DTO;
using SolsaTec.Shared;

namespace SolsaTec.Client.Shared.AldaLor
{
    /// <summary>
    /// The partners the gateway reports as live, by id (the partner's SSO type name), for this session.
    /// </summary>
    public class PartnerStatusCache : Dictionary<string, Partner>
    {
        public PartnerStatusCache() : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        public bool isLive(string id) => id is not null && ContainsKey(id);

        public bool IsSso(BIFSSSOType ssoType) => TryGetValue(ssoType.ToString(), out var partner) && !string.IsNullOrEmpty(partner.ssoAuthUrl);
    }
}
