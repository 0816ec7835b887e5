/*
 * Three integer identifiers, group, type and parent, with no behaviour.
 */
namespace SolsaTec.Client.Shared.AldaLor
{
    public class GentechServiceRequestNavigationModel
    {
        public int GroupId { get; set; }
        public int TypeId { get; set; }
        public int ParentId { get; set; }
    }
}
