using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SolsaTec.Shared.Services;

namespace SolsaTec.Shared.Components.General
{
    /// <summary>
    /// Shows its content only while the feature flag is on; with Fake404 an off flag looks like an unknown address.
    /// </summary>
    public class BusinessBuilderFeatureFlag : ComponentBase
    {
        [Inject]
        private IHttpFeatureFlagService FeatureFlagService { get; set; }

        [Parameter]
        public string RequiredFlag { get; set; }

        [Parameter]
        public bool Fake404 { get; set; }

        [Parameter]
        public RenderFragment FlagIsOn { get; set; }

        [Parameter]
        public RenderFragment FlagIsOff { get; set; }

        [Parameter]
        public EventCallback<bool> OnFeatureFlagInitialized { get; set; }

        private bool? _flagIsOn;
        private string _checkedFlag;

        /// <summary>Checks the flag once per flag name, so the host re-rendering (while the check runs, or on the callback) does not check again.</summary>
        protected override async Task OnParametersSetAsync()
        {
            if (_checkedFlag == RequiredFlag) return;
            _checkedFlag = RequiredFlag;
            _flagIsOn = await FeatureFlagService.IsEnabledAsync(RequiredFlag);
            await OnFeatureFlagInitialized.InvokeAsync(_flagIsOn.Value);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (_flagIsOn == true)
            {
                builder.AddContent(0, FlagIsOn);
            }
            else if (_flagIsOn == false && Fake404)
            {
                builder.AddMarkupContent(1, "<p>Sorry, there's nothing at this address.</p>");
            }
            else if (_flagIsOn == false)
            {
                builder.AddContent(2, FlagIsOff);
            }
        }
    }
}
