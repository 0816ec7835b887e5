namespace SolsaTec.Client.Shared.Exports;

/// <summary>
/// One row of the inforce life export, columns in sheet order.
/// </summary>
public class LifeInforceExcelDTO
{
    public string AgentName { get; set; }
    public string ClientName { get; set; }
    public string CarrierName { get; set; }
    public string PolicyNumber { get; set; }
    public string Product { get; set; }
    public string ProductType { get; set; }
    public string PremiumMode { get; set; }
    public decimal? Premium { get; set; }
    public decimal? PremiumTarget { get; set; }
    public decimal? FaceAmount { get; set; }
    public DateTime? InForceDate { get; set; }
    public DateTime? ReceivedDate { get; set; }
}
