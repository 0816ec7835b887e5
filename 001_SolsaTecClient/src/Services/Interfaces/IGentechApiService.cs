/*
 * Workflow ticket, client, custodian account and form retrieval, ticket creation, a CRS delivery
 * request by email, and document and attachment addresses. Every call except GetAttachmentUrl is
 * asynchronous, and BuildDocumentUrl also takes a download flag.
 */
using BrokersFinancialApiGateway.DTO;

namespace SolsaTec.Client.Services.Interfaces;

public interface IGentechApiService
{
    Task<List<GentechWorkflowRetrieveTicketDTO>> RetrieveWorkflowTickets(string ticketCondition);
    Task<List<GentechGuidedSupportTreeItemDTO>> RetrieveGuidedSupportMenuTree();
    Task<List<GentechWorkflowClientDTO>> RetrieveWorkflowClients();
    Task<List<GentechWorkflowCustodianAccountDTO>> RetrieveWorkflowCustodianAccounts(int accountId);
    Task<List<GentechFormTreeItemDTO>> RetrieveForm();
    Task<GentechWorkflowCreateTicketV2DTO> CreateWorkflowTicketV2(GentechWorkflowCreateTicketRequestV2 ticketRequest);
    Task<bool> SendCrsDeliveryRequest(string email);
    Task<string> BuildDocumentUrl(int documentId, bool download);
    string GetAttachmentUrl();
}
