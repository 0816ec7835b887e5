/*
 * Calls the page's JavaScript function getBrowserWindowDimensions and turns its return value into
 * a BrowserWindowDimensions holding the window's width and height.
 */
using Microsoft.JSInterop;
using SolsaTec.Client.Services.Interfaces;

namespace SolsaTec.Client.Services
{
    public class BrowserWindowService : IBrowserWindowService
    {
        private readonly IJSRuntime _jsRuntime;

        public BrowserWindowService(IJSRuntime jsRuntime)
        {
            _jsRuntime = jsRuntime;
        }

        public async Task<BrowserWindowDimensions> GetBrowserWindowDimensionsAsync() =>
            await _jsRuntime.InvokeAsync<BrowserWindowDimensions>("getBrowserWindowDimensions");
    }

    public class BrowserWindowDimensions
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
