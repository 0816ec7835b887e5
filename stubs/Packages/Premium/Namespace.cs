// Stands in for the Premium package: imported by _Imports.razor, nothing in it is used.
namespace Premium
{
    internal static class NamespaceAnchor { }
}
