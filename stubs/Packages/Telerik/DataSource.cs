// Stand-in for Telerik.DataSource (not served here): request, filter/sort/group descriptors and ToDataSourceResult,
// which really filters, sorts and pages any sequence by reflection over property paths.
using System.Collections;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Telerik.DataSource
{
    public enum ListSortDirection { Ascending, Descending }

    public enum FilterOperator
    {
        IsLessThan, IsLessThanOrEqualTo, IsEqualTo, IsNotEqualTo, IsGreaterThanOrEqualTo, IsGreaterThan,
        StartsWith, EndsWith, Contains, DoesNotContain, IsNull, IsNotNull, IsEmpty, IsNotEmpty
    }

    public enum FilterCompositionLogicalOperator { And, Or }

    public interface IFilterDescriptor { }

    public class FilterDescriptor : IFilterDescriptor
    {
        public string Member { get; set; }
        public Type MemberType { get; set; }
        public FilterOperator Operator { get; set; }
        public object Value { get; set; }
    }

    public class CompositeFilterDescriptor : IFilterDescriptor
    {
        public FilterCompositionLogicalOperator LogicalOperator { get; set; }
        public List<IFilterDescriptor> FilterDescriptors { get; set; } = new();
    }

    public class SortDescriptor
    {
        public SortDescriptor() { }
        public SortDescriptor(string member, ListSortDirection sortDirection) { Member = member; SortDirection = sortDirection; }
        public string Member { get; set; }
        public ListSortDirection SortDirection { get; set; }
    }

    public class GroupDescriptor
    {
        public string Member { get; set; }
        public Type MemberType { get; set; }
    }

    /// <summary>
    /// Holds only page, page size, sorts and filters. Telerik's DataSourceRequest also carries
    /// groups and aggregates and can return grouped data with totals. This stub never groups, so
    /// Data is always a flat list of items, and callers such as the grid rebuild group headers from
    /// the ordered rows themselves.
    /// </summary>
    public class DataSourceRequest
    {
        /// <summary>1-based; with PageSize 0 every matching item is returned.</summary>
        public int Page { get; set; }
        public int PageSize { get; set; }
        public List<SortDescriptor> Sorts { get; set; } = new();
        public List<IFilterDescriptor> Filters { get; set; } = new();
    }

    public class DataSourceResult
    {
        public IEnumerable Data { get; set; }
        public int Total { get; set; }
    }

    /// <summary>Reads a dotted property path ("Agent.Name") of an object or type.</summary>
    internal static class MemberAccess
    {
        public static object Get(object item, string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            foreach (var part in path.Split('.'))
                item = item?.GetType().GetProperty(part)?.GetValue(item);
            return item;
        }

        public static Type TypeOf(Type type, string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            foreach (var part in path.Split('.'))
                type = type?.GetProperty(part)?.PropertyType;
            return type == null ? null : Nullable.GetUnderlyingType(type) ?? type;
        }

        /// <summary>Orders values of one member: nulls first, strings case-insensitively, else by IComparable.</summary>
        public static int Compare(object a, object b)
        {
            if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
            if (a is string)
                return string.Compare(a.ToString(), b.ToString(), CultureInfo.CurrentCulture, CompareOptions.IgnoreCase);
            b = ConvertTo(b, a.GetType());
            return a is IComparable c && b != null && a.GetType() == b.GetType() ? c.CompareTo(b)
                : string.Compare(a.ToString(), b?.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Converts a filter value (often the text typed in a filter cell) to the member's type, or null.</summary>
        static object ConvertTo(object value, Type type)
        {
            if (value.GetType() == type) return value;
            try
            {
                if (type.IsEnum)
                    return value is string s ? (Enum.TryParse(type, s, true, out var e) ? e : null) : Enum.ToObject(type, value);
                if (type == typeof(Guid)) return Guid.TryParse(value.ToString(), out var g) ? g : null;
                return value is IConvertible ? Convert.ChangeType(value, type, CultureInfo.CurrentCulture) : null;
            }
            catch (Exception ex) when (ex is FormatException or InvalidCastException or OverflowException or ArgumentException)
            {
                return null;
            }
        }
    }
}

namespace Telerik.DataSource.Extensions
{
    public static class QueryableExtensions
    {
        /// <summary>
        /// Filters, sorts and pages in memory through LINQ to Objects, reading members by
        /// reflection for each item. An IQueryable passed here is enumerated in full first, whereas
        /// Telerik's version builds expressions over IQueryable that a query provider can
        /// translate. Total counts every row that passes the filters, not just the returned page:
        /// 23 matches with Page 3 and PageSize 10 give three items and Total 23.
        /// </summary>
        public static DataSourceResult ToDataSourceResult<T>(this IEnumerable<T> source, DataSourceRequest request)
        {
            IEnumerable<T> data = source ?? Enumerable.Empty<T>();
            foreach (var filter in request.Filters ?? new List<IFilterDescriptor>())
                data = data.Where(item => Matches(item, filter));

            IOrderedEnumerable<T> ordered = null;
            var comparer = Comparer<object>.Create(MemberAccess.Compare);
            foreach (var sort in request.Sorts ?? new List<SortDescriptor>())
            {
                Func<T, object> key = item => MemberAccess.Get(item, sort.Member);
                var descending = sort.SortDirection == ListSortDirection.Descending;
                ordered = ordered == null
                    ? (descending ? data.OrderByDescending(key, comparer) : data.OrderBy(key, comparer))
                    : (descending ? ordered.ThenByDescending(key, comparer) : ordered.ThenBy(key, comparer));
            }

            var all = (ordered ?? data).ToList();
            var page = request.PageSize > 0 && request.Page > 0
                ? all.Skip((request.Page - 1) * request.PageSize).Take(request.PageSize).ToList()
                : all;
            return new DataSourceResult { Data = page, Total = all.Count };
        }

        public static Task<DataSourceResult> ToDataSourceResultAsync<T>(this IEnumerable<T> source, DataSourceRequest request)
            => Task.FromResult(source.ToDataSourceResult(request));

        static bool Matches(object item, IFilterDescriptor filter)
        {
            if (filter is CompositeFilterDescriptor composite)
                return composite.FilterDescriptors.Count == 0
                    || (composite.LogicalOperator == FilterCompositionLogicalOperator.Or
                        ? composite.FilterDescriptors.Any(f => Matches(item, f))
                        : composite.FilterDescriptors.All(f => Matches(item, f)));
            if (filter is not FilterDescriptor d) return true;

            var value = MemberAccess.Get(item, d.Member);
            var text = value?.ToString();
            var wanted = d.Value?.ToString() ?? string.Empty;
            switch (d.Operator)
            {
                case FilterOperator.IsNull: return value == null;
                case FilterOperator.IsNotNull: return value != null;
                case FilterOperator.IsEmpty: return text == string.Empty;
                case FilterOperator.IsNotEmpty: return text != string.Empty;
                case FilterOperator.Contains: return text != null && text.Contains(wanted, StringComparison.CurrentCultureIgnoreCase);
                case FilterOperator.DoesNotContain: return text == null || !text.Contains(wanted, StringComparison.CurrentCultureIgnoreCase);
                case FilterOperator.StartsWith: return text != null && text.StartsWith(wanted, StringComparison.CurrentCultureIgnoreCase);
                case FilterOperator.EndsWith: return text != null && text.EndsWith(wanted, StringComparison.CurrentCultureIgnoreCase);
            }
            if (value == null || d.Value == null)
                return d.Operator == FilterOperator.IsEqualTo ? value == d.Value : d.Operator == FilterOperator.IsNotEqualTo && value != d.Value;
            var order = MemberAccess.Compare(value, d.Value);
            return d.Operator switch
            {
                FilterOperator.IsEqualTo => order == 0,
                FilterOperator.IsNotEqualTo => order != 0,
                FilterOperator.IsLessThan => order < 0,
                FilterOperator.IsLessThanOrEqualTo => order <= 0,
                FilterOperator.IsGreaterThan => order > 0,
                _ => order >= 0,
            };
        }
    }

    public static class StringExtensions
    {
        /// <summary>"NotApproved" -> "Not Approved".</summary>
        public static string SplitPascalCase(this string input)
            => input == null ? null : Regex.Replace(input, "(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ");
    }
}
