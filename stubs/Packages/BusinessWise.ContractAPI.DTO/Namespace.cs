// Stands in for the BusinessWise.ContractAPI.DTO package: imported by _Imports.razor, nothing in it is used.
namespace BusinessWise.ContractAPI.DTO
{
    internal static class NamespaceAnchor { }
}
