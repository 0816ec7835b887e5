/*
 * Loads the retirement portfolio builder page's documents and handles its account-opening and
 * service-request actions. Initialization caches the user's BrokersFinancial SSO status along with
 * the documents in the "Product Sheets" and "Illustrations" categories. HandleOpenAccountClick
 * reads that cached status to choose between submitting the SSO form through _formElementReference
 * and navigating to the login URL. The two request handlers each swap in a new navigation model
 * and set _showRequestForm.
 */
using SolsaTec.Client.Services;
using SolsaTec.Client.Services.Interfaces;
using SolsaTec.Client.Shared.AldaLor;
using SolsaTec.Client.Shared.User;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using BIFSSSOType = SolsaTec.Shared.BIFSSSOType;
using GentechServiceRequestNavigationModel = SolsaTec.Client.Shared.AldaLor.GentechServiceRequestNavigationModel;

namespace SolsaTec.Client.Pages.AldaLor.RetirementAlly;

[Authorize]
public partial class RetirementAllyPortfolioBuilder : ComponentBase
{
    [Inject] private DocupaceConfig DocupaceConfig { get; set; } = null!;
    [Inject] private IGarvolinSsoService GarvolinSsoService { get; set; } = null!;
    [Inject] private NavigationManager NavigationManager { get; set; } = null!;
    [Inject] private IUserProvider UserProvider { get; set; } = null!;
    [Inject] private IGentechApiService GentechApiService { get; set; } = null!;

    private List<GentechFormDocument> _documents = new();
    private bool _showRequestForm;
    private GentechServiceRequestNavigationModel _requestNavigationModel = new();
    private bool _isUserSsoAccountSetup;

    private ElementReference _formElementReference;

    protected override async Task OnInitializedAsync()
    {
        // The SSO status is read only once here, so SSO setup done after the page loads is not
        // seen by HandleOpenAccountClick until the component initializes again.
        _isUserSsoAccountSetup = await UserProvider.HasSsoUsername(BIFSSSOType.BrokersFinancial);
        var form = await GentechApiService.RetrieveForm();
        _documents = GentechDocumentService.GetDocumentsByCategory(form, "Product Sheets", "Illustrations");
    }

    private async Task HandleOpenAccountClick()
    {
        if (_isUserSsoAccountSetup)
        {
            await GarvolinSsoService.SubmitFormBasicAsync(
                BIFSSSOType.BrokersFinancial,
                _formElementReference,
                "OpenNewAccount"
            );
        }
        else
        {
            // Neither a forced reload nor a history replacement is requested, so the login page is
            // added as a normal navigation entry.
            NavigationManager.NavigateTo(DocupaceConfig.LoginUrl, false, false);
        }
    }

    private void HandleOpenGeneralServiceRequest()
    {
        _requestNavigationModel = new GentechServiceRequestNavigationModel
        {
            GroupId = 8,
            TypeId = 36,
            ParentId = 13,
        };
        _showRequestForm = true;
    }

    /// <summary>
    /// Same as the general service request except that TypeId is 35 instead of 36.
    /// </summary>
    private void HandleOpenIllustrationProposalRequest()
    {
        _requestNavigationModel = new GentechServiceRequestNavigationModel
        {
            GroupId = 8,
            TypeId = 35,
            ParentId = 13,
        };
        _showRequestForm = true;
    }

    /// <summary>
    /// Delegates directly to the API service, passing download through unchanged.
    /// </summary>
    private Task<string> GetDocumentUrl(int documentId, bool download)
    {
        return GentechApiService.BuildDocumentUrl(documentId, download);
    }
}
