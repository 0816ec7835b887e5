// Imported by IgoConfig; holds nothing the program uses.
namespace SolsaTec.Shared.ComponentsDomain
{
    internal static class NamespaceAnchor { }
}
