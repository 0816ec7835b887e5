namespace SolsaTec.Client.Services;

public static class CollectionExtensions
{
    // ReportService hands the policy client's collections on read-only; a missing list reads as empty.
    public static IReadOnlyList<T> AsReadOnlyList<T>(this ICollection<T> collection) =>
        collection as IReadOnlyList<T> ?? collection?.ToList() ?? (IReadOnlyList<T>)Array.Empty<T>();
}
