/*
 * Implemented by objects that carry a wholesaler id as a read-only string.
 */
namespace SolsaTec.Shared
{
    public interface ITenantReference
    {
        string WholesalerId { get; }
    }
}
