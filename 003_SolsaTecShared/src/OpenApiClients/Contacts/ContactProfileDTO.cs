namespace SolsaTec.Shared.OpenApiClients.Contacts
{
    /// <summary>A CRM contact as the contacts API returns it; members are those the callers use.</summary>
    public class ContactProfileDTO
    {
        public Guid? AccountId { get; set; }
        public string PrimaryEmail { get; set; }
    }
}
