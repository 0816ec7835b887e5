/*
 * Describes a linked image by name, image URL, target URL and a target value, set through the
 * properties or all four at once through the constructor.
 */
namespace SolsaTec.Client.Shared.AldaLor
{
    public class ImageLink
    {
        public string Name { get; set; }
        public string ImageUrl { get; set; }
        public string TargetUrl { get; set; }
        public string Target { get; set; }

        public ImageLink()
        {
        }

        public ImageLink(string name, string imageurl, string targeturl, string target)
        {
            Name = name;
            ImageUrl = imageurl;
            TargetUrl = targeturl;
            Target = target;
        }
    }
}
