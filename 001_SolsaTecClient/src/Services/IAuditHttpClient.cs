/*
 * Declares the single operation of sending an AuditLog record for auditing.
 */
using SolsaTec.Data;

namespace SolsaTec.Client.Services;

public interface IAuditHttpClient
{
    Task AddAuditLogAsync(AuditLog auditLog);
}
