/*
 * Declares reading the browser window's width and height, which BrowserWindowService implements.
 */
namespace SolsaTec.Client.Services.Interfaces
{
    public interface IBrowserWindowService
    {
        Task<BrowserWindowDimensions> GetBrowserWindowDimensionsAsync();
    }
}
