/*
 * Wraps the Garvolin gateway service for the client. Partner status is fetched from the service
 * and stored in a shared PartnerStatusCache. Each alert query is forwarded with a date-restriction
 * flag worked out from the company and the hosting environment. PartnerStatus fills the cache only
 * while the cache is empty, and it rewrites each partner's SSO URL before storing it. The alert
 * methods pass their company and subscriptions straight through, adding the flag from
 * ComputeRestrictByDate. RetrieveUserStatus passes an optional OTP code instead and carries no
 * flag.
 */
using BrokersFinancialApiGateway.DTO;
using SolsaTec.Client.Services.Interfaces;
using SolsaTec.Shared;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SolsaTec.Client.Shared.AldaLor
{
    public class GarvolinGateway : IGarvolinGateway
    {
        private readonly IGarvolinGatewayService _garvolinGatewayService;
        private readonly PartnerStatusCache _partnerStatusCache;
        private readonly IWebAssemblyHostEnvironment _webAssemblyHostEnvironment;

        public GarvolinGateway(IGarvolinGatewayService garvolinGatewayService, PartnerStatusCache partnerStatusCache,
            IWebAssemblyHostEnvironment webAssemblyHosEnvironment)
        {
            _garvolinGatewayService = garvolinGatewayService;
            _partnerStatusCache = partnerStatusCache;
            _webAssemblyHostEnvironment = webAssemblyHosEnvironment;
        }

        public async Task<PartnerList> PartnerStatus()
        {
            PartnerList result = new PartnerList();

            // A non-empty cache means partners were already loaded, so the service call is
            // skipped; nothing in this class clears the cache.
            if (_partnerStatusCache.Count != 0)
            {
                return result;
            }

            PartnerList allPartners = await _garvolinGatewayService.PartnerStatus();
            // A null reply counts as no partners, so the loop adds nothing and the cache stays
            // empty, which lets a later call try the service again.
            if (allPartners == null)
            {
                allPartners = new PartnerList();
            }
            foreach (Partner partner in allPartners.Partners)
            {
                // The URL is resolved before caching so that anything reading the cache sees the
                // final value rather than the raw DTO field.
                partner.ssoAuthUrl = ComputeFullAuthUrl(partner);

                _partnerStatusCache.TryAdd(partner.Id, partner);
            }

            return result;
        }

        public async Task<AlertSummary> RetrieveAlertSummary(string company)
        {
            return await _garvolinGatewayService.RetrieveAlertSummary(company, ComputeRestrictByDate(company));
        }

        public async Task<AlertSummaryBySubscriptionDTO> RetrieveAlertSummaryBySubscription(string company, string[] alertSubscription)
        {
            return await _garvolinGatewayService.RetrieveAlertSummaryBySubscription(company, alertSubscription, ComputeRestrictByDate(company));
        }

        public async Task<SchwabAlertDetailBySubscriptionDto> RetrieveSchwabAlertDetailBySubscription(string company, string[] alertSubscription)
        {
            return await _garvolinGatewayService.RetrieveSchwabAlertDetailBySubscription(company, alertSubscription, ComputeRestrictByDate(company));
        }

        public async Task<DocupaceAlertDetailBySubscriptionDto> RetrieveDocupaceAlertDetailBySubscription(string company, string[] alertSubscription)
        {
            return await _garvolinGatewayService.RetrieveDocupaceAlertDetailBySubscription(company, alertSubscription, ComputeRestrictByDate(company));
        }

        public async Task<PershingAlertDetailBySubscriptionDto> RetrievePershingAlertDetailBySubscription(string company, string[] alertSubscription)
        {
            return await _garvolinGatewayService.RetrievePershingAlertDetailBySubscription(company, alertSubscription, ComputeRestrictByDate(company));
        }

        public async Task<UserStatusDTO> RetrieveUserStatus(string company, string otpCode = null)
        {
            return await _garvolinGatewayService.RetrieveUserStatus(company, otpCode);
        }

        /// <summary>
        /// Keeps a non-empty ssoAuthUrl from the DTO; otherwise builds one from the lower-cased Id,
        /// so Id "Acme" becomes "acmesso". A null Id on that path throws from ToLower.
        /// </summary>
        private static string ComputeFullAuthUrl(Partner partner)
        {
            // If the DTO gives us an auth URL, use it!
            if (!string.IsNullOrEmpty(partner.ssoAuthUrl))
            {
                return partner.ssoAuthUrl;
            }

            return partner.Id.ToLower() + "sso";
        }
        /// <summary>
        /// True only when the upper-cased company is not DOCUPACE and the host environment is
        /// Production. For example, "docupace" gives false everywhere, while any other company
        /// gives true in Production and false in Development. A null company throws from ToUpper.
        /// </summary>
        private bool ComputeRestrictByDate(string company)
        {
            return company.ToUpper() != "DOCUPACE" && _webAssemblyHostEnvironment.IsProduction();
        }
    }
}
