namespace SolsaTec.Data;

// The record AuditHttpClient posts to api/Audit; its users (AuditHttpClient, UserService) import SolsaTec.Data.
public class AuditLog
{
    public string Entity { get; set; }
    public string Action { get; set; }
    public string PrimaryKey { get; set; }
}
