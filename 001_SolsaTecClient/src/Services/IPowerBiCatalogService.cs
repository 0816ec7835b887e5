/*
 * Declares listing the report catalog and loading one report, either by enum value or by numeric
 * id.
 */
using SolsaTec.Shared.Enums;
using SolsaTec.Shared.PowerBI;

namespace SolsaTec.Client.Services;

public interface IPowerBiCatalogService
{
    Task<List<ReportsDTO>> GetReportsAsync();
    Task<ReportDTO> GetReport(PowerBiReports report);
    Task<ReportDTO> GetReport(int id);
}
