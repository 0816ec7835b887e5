namespace SolsaTec.Shared.Components.Grids
{
    public enum SortOrientation
    {
        Ascending,
        Descending
    }

    /// <summary>
    /// The column a grid is sorted by and which way.
    /// </summary>
    public class GridSort
    {
        public GridSort()
        {
        }

        public GridSort(string columnHeader, SortOrientation sortOrientation)
        {
            ColumnHeader = columnHeader;
            SortOrientation = sortOrientation;
        }

        public string ColumnHeader { get; set; }
        public SortOrientation SortOrientation { get; set; }
    }
}
