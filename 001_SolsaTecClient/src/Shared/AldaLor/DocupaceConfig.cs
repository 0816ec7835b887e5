/*
 * Settings holder carrying a single login URL, with no behaviour.
 */
namespace SolsaTec.Client.Shared.AldaLor
{
    public class DocupaceConfig
    {
        public string LoginUrl { get; set; }
    }
}
