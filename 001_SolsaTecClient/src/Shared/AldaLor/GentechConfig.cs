/*
 * Settings holder carrying a single login URL, with no behaviour.
 */
namespace SolsaTec.Client.Shared.AldaLor
{
    public class GentechConfig
    {
        public string LoginUrl { get; set; }
    }
}
