/*
 * Pairs a Report with a token string, the token's expiry time and a category string.
 */
using System;

namespace SolsaTec.Shared.PowerBI
{
    public class ReportDTO
    {
        public string Token { get; set; }
        public DateTime TokenExpiration { get; set; }
        public string Category { get; set; }
        public Report Report { get; set; }
    }
}
