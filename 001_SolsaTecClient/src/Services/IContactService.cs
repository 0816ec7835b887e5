/*
 * Declares loading one contact's profile by the contact's id.
 */
using SolsaTec.Shared.OpenApiClients.Contacts;

namespace SolsaTec.Client.Services;

public interface IContactService
{
    Task<ContactProfileDTO> GetContactById(Guid contactId);
}
