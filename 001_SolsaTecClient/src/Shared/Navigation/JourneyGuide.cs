/*
 * Holds the display texts for two JourneyGuide links. Either link opens in a new browser tab by
 * calling the JavaScript open function with the _blank target through the injected IJSRuntime.
 */
using Microsoft.JSInterop;

namespace SolsaTec.Client.Shared.Navigation
{
    public class JourneyGuide
    {
        private readonly IJSRuntime _jsRuntime;

        public readonly string LinkText = "JourneyGuide Login";
        public readonly string DemoLinkText = "JourneyGuide Demo";

        public JourneyGuide(IJSRuntime jsRuntime)
        {
            _jsRuntime = jsRuntime;
        }

        public async Task OpenDemoLink()
        {
            await _jsRuntime.InvokeVoidAsync("open", "https://coplanning.hubs.vidyard.com/watch/zRzoazqQ6uJRCZrmu9YmRo", "_blank");
        }

        public async Task OpenLink()
        {
            await _jsRuntime.InvokeVoidAsync("open", "https://advisor.journeyguideplanning.com/#/login", "_blank");
        }
    }
}
