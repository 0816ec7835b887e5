namespace SolsaTec.Shared
{
    public static class QueryStringHelpers
    {
        /// <summary>The path with the query parameters appended, names and values URL-encoded; null values are left out.</summary>
        public static string FormatUri(string path, (string Name, object Value)[] query)
        {
            var parameters = query.Where(q => q.Value != null)
                .Select(q => $"{Uri.EscapeDataString(q.Name)}={Uri.EscapeDataString(Convert.ToString(q.Value, System.Globalization.CultureInfo.InvariantCulture))}");
            var queryString = string.Join("&", parameters);
            return queryString.Length == 0 ? path : $"{path}{(path.Contains('?') ? "&" : "?")}{queryString}";
        }
    }
}
