/*
 * Shows a heading, the current Category as a top entry, and one entry for each distinct
 * second-tier category found in Materials. Clicking an entry sends a filtered list of materials
 * back to the parent through SetFilterCategory. OnParametersSetAsync rebuilds the second-tier list
 * each time parameters arrive. It never awaits, so it finishes before the render that reads the
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using SolsaTec.Client.Services;

namespace SolsaTec.Client.Shared.Filters
{
    [Authorize]
    public class MaterialsDocumentCategoryFilter : ComponentBase
    {
        /// <summary>
        /// Added with no value to every element, and written inline into the heading markup, so
        /// every element this component emits carries the same attribute.
        /// </summary>
        private const string ScopeAttribute = "b-5orkr4g7nm";

        [Parameter]
        public List<SiteMaterial> Materials { get; set; }

        [Parameter]
        public string Category { get; set; }

        [Parameter]
        public EventCallback<List<SiteMaterial>> SetFilterCategory { get; set; }

        #region Private Properties

        private List<string> Tier2Categories { get; set; }

        #endregion

        #region Rendering

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "document-category-filter");
            builder.AddAttribute(2, ScopeAttribute);
            builder.AddMarkupContent(3, "<h5 " + ScopeAttribute + ">Filter Results</h5>");

            builder.OpenElement(4, "ul");
            builder.AddAttribute(5, "class", "top-category");
            builder.AddAttribute(6, ScopeAttribute);

            builder.OpenElement(7, "li");
            // An empty string means no filter, so the top entry returns the whole list.
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetFilter(string.Empty)));
            builder.AddAttribute(9, ScopeAttribute);
            builder.AddContent(10, this.Category);
            builder.CloseElement();

            builder.OpenElement(11, "ul");
            builder.AddAttribute(12, "class", "second-category");
            builder.AddAttribute(13, ScopeAttribute);

            // Sequence numbers 14 to 17 repeat on each pass, which Blazor accepts for loop
            // content. Each lambda captures its own tier2 because a foreach variable is fresh on
            // each iteration.
            foreach (var tier2 in this.Tier2Categories)
            {
                builder.OpenElement(14, "li");
                builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetFilter(tier2)));
                builder.AddAttribute(16, ScopeAttribute);
                builder.AddContent(17, tier2);
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        #endregion

        #region Component Lifecycle

        protected override async Task OnParametersSetAsync()
        {
            // Distinct and OrderBy compare case-sensitively, so "Term" and "term" appear as two
            // entries. SetFilter matches case-insensitively, so either entry returns both groups.
            this.Tier2Categories = this.Materials
                .Select(x => x.CategoryTier2).Distinct().OrderBy(x => x).ToList();
        }

        #endregion

        #region Private Methods

        private async Task SetFilter(string categoryTier2)
        {
            // With no sub-category the parent gets the Materials list itself; otherwise it gets a
            // new list.
            var result = string.IsNullOrEmpty(categoryTier2)
                ? this.Materials
                : this.Materials.Where(x => x.CategoryTier2.Equals(categoryTier2, System.StringComparison.OrdinalIgnoreCase))
                    .ToList();

            await this.SetFilterCategory.InvokeAsync(result);
        }

        #endregion
    }
}
