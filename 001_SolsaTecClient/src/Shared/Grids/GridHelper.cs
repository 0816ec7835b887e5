/*
 * Returns every row of a Telerik grid that passes its current column filters and search box, for
 * export, ignoring paging and sorting.
 */
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;

namespace SolsaTec.Client.Shared.Grids
{
	public class GridHelper
	{
        /// <summary>
        /// This mothod is used to get the filtered records for export functionality with respective to
        /// Telerik grids
        /// </summary>
        public async Task<List<T>> GetGridFilteredRecords<T>(TelerikGrid<T> grid)
        {
	        // Null or empty data gives an empty list without reading the grid state.
	        if (grid.Data == null || !grid.Data.Any()) return new List<T>();
	        // The request carries only filters, with no page or sort, so all matches come back.
	        // For example, 100 rows shown 20 per page with 35 matching yields all 35.
	        var request = new DataSourceRequest();
	        var state = grid.GetState();
	        var filteredRecords = new List<T>();
	        request.Filters = new List<IFilterDescriptor>();
	        request.Filters.AddRange(state.FilterDescriptors);
	        
	        if (state.SearchFilter != null)
	        {
                request.Filters.Add(state.SearchFilter);
            }
	       
	        var currentRecords = await grid.Data.ToDataSourceResultAsync(request);
	        

	        filteredRecords.AddRange((IEnumerable<T>)currentRecords.Data);
	       

            return filteredRecords;
        }
	}
}
