/*
 * Loads the "Economic Commentary" documents from the Gentech form once, when the component
 * initializes, and lays them out as a responsive grid of compact document cards.
 * OnInitializedAsync fills _documents, and the render tree draws one card per entry. Each card
 * receives GetDocumentUrl so it can ask the API service for its document's link.
 */
namespace SolsaTec.Client.Shared.AldaLor
{
    using SolsaTec.Client.Services.Interfaces;
    using SolsaTec.Shared;
    using SolsaTec.Shared.Components;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using MudBlazor;

    [Authorize]
    public class MarketCommentaryDashboardComponent: ComponentBase
    {
        /// <summary>Gets or sets the Gentech API service.</summary>
        /// <value>The Gentech API service.</value>
        [Inject]
        private IGentechApiService GentechApiService { get; set; }

        /// <summary>
        /// Starts empty, so any render before the form arrives shows an empty grid;
        /// OnInitializedAsync fills it by appending.
        /// </summary>
        private List<GentechFormDocument> _documents = new List<GentechFormDocument>();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudGrid>(0);
            builder.AddAttribute(1, "Justify", Justify.SpaceAround);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(gridBuilder =>
            {
                foreach (var item in _documents)
                {
                    // Each loop iteration reuses sequence numbers 3–12, because Blazor ties
                    // sequence numbers to source position rather than to the item being drawn.
                    gridBuilder.OpenComponent<MudItem>(3);
                    // On MudBlazor's 12-column grid, 12/6/3 give one card per row on extra-small
                    // screens, two on small screens and four from medium up.
                    gridBuilder.AddAttribute(4, "xs", 12);
                    gridBuilder.AddAttribute(5, "sm", 6);
                    gridBuilder.AddAttribute(6, "md", 3);
                    gridBuilder.AddAttribute(7, "Class", "d-flex justify-center");
                    gridBuilder.AddAttribute(8, "ChildContent", (RenderFragment)(itemBuilder =>
                    {
                        itemBuilder.OpenComponent<GentechDocument>(9);
                        itemBuilder.AddAttribute(10, "Item", item);
                        // Passing the method as a Func lets each card request a URL for its own
                        // document id without holding the API service itself.
                        itemBuilder.AddAttribute(11, "GetDocumentUrlFunction", new Func<int, bool, Task<string>>(GetDocumentUrl));
                        itemBuilder.AddAttribute(12, "CompactLayout", true);
                        itemBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            var gentechForm = await GentechApiService.RetrieveForm();

            // All four lists share the "Economic Commentary" category and differ only in the
            // second argument.
            var monthlyNewsletters = GentechDocumentService.GetDocumentsByCategory(gentechForm, "Economic Commentary", "Monthly");
            var weeklyNewsletters = GentechDocumentService.GetDocumentsByCategory(gentechForm, "Economic Commentary", "Weekly");
            var dailyNewsletters = GentechDocumentService.GetDocumentsByCategory(gentechForm, "Economic Commentary", "Daily");
            var quarterlyNewsletters = GentechDocumentService.GetDocumentsByCategory(gentechForm, "Economic Commentary", "Quarterly");

            // Cards are appended daily, weekly, monthly, then quarterly, which is not the order in
            // which the lists were fetched.
            _documents.AddRange(dailyNewsletters);
            _documents.AddRange(weeklyNewsletters);
            _documents.AddRange(monthlyNewsletters);
            _documents.AddRange(quarterlyNewsletters);
        }

        /// <summary>
        /// Passes documentId and download unchanged to BuildDocumentUrl and returns its task.
        /// </summary>
        private Task<string> GetDocumentUrl(int documentId, bool download)
        {
            return GentechApiService.BuildDocumentUrl(documentId, download);
        }
    }
}
