/*
 * Reads a feature flag once at initialization into a field the markup uses to choose, for agency
 * rows, whether the agency or agent name shows first and which goes in parentheses.
 */
using SolsaTec.Client.Pages.Contracting.Components.Tables.BaseTableCodeBehind;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using System;
using SolsaTec.Shared.Services;

namespace SolsaTec.Client.Pages.Contracting.Components.Tables
{
    [Authorize]
    public partial class InProgressTable : InProgressTableBase
    {
        /// <summary>
        /// Stays false, so agent name first, until the flag lookup completes.
        /// </summary>
        private bool _flipAgencyNames = false;

        [Inject]
        private IHttpFeatureFlagService _FeatureFlagService { get; set; }

        protected override async System.Threading.Tasks.Task OnInitializedAsync()
        {
            _flipAgencyNames = await _FeatureFlagService.IsEnabledAsync("CT-383-agency-contracts-label");
        }
    }
}
