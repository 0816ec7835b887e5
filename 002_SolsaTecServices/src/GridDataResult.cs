/*
 * Positional record returning grid rows together with tenants; its equality compares the
 * collection references, not their contents.
 */
using BIApiGateway.DTO;
using System.Collections.Generic;

namespace SolsaTec.Services
{
    public record GridDataResult(
        IReadOnlyCollection<RowData> GridRows,
        List<BusinessBuilderTenant> Tenants
    );
}
