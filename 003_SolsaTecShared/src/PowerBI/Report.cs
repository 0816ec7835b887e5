/*
 * Holds one report's numeric id, GUID and name as settable properties.
 */
using System;

namespace SolsaTec.Shared.PowerBI
{
    public class Report
    {
        public int ReportId { get; set; }
        public Guid ReportGUID { get; set; }
        public string ReportName { get; set; }
    }
}
