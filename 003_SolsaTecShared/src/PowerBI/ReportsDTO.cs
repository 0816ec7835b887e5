/*
 * Groups a list of Report objects under one category id and category name.
 */
using System.Collections.Generic;

namespace SolsaTec.Shared.PowerBI
{
    public class ReportsDTO
    {
        public int CategoryId { get; set; }
        public string CategoryName { get; set; }
        public List<Report> Reports { get; set; }
    }
}
