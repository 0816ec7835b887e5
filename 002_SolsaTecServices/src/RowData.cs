/*
 * Holds one user's profile as a mutable record, so two instances compare equal when every property
 * matches, though Associates counts as equal only when both refer to the same collection object.
 */
namespace SolsaTec.Services;

public record RowData
{
    public string Username { get; set; }
    public string Email { get; set; }
    public string Name { get; set; }
    public string TenantId { get; set; }
    public string Role { get; set; }
    public DateTime? BBLastLogin { get; set; }
    public bool TermsAccepted { get; set; }
    public bool IsBbUser { get; set; }
    public string UserId { get; set; }
    public Guid? ContactId { get; set; }
    public string AssociateOf { get; set; }
    public IEnumerable<string> Associates { get; set; }
    public string WholesalerName { get; set; }
};
