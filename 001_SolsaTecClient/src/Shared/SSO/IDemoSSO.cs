/*
 * Declares the calls behind a demo image URL, an image, and a site.
 */
namespace SolsaTec.Client.Shared.SSO
{
    public interface IDemoSSO
    {
        string GetDemoImageUrl(string image);

        Task OpenDemoImage(string image);

        Task OpenDemoSite();
    }
}
