/*
 * Routed page that shows the materials of one category, taken from the URL segment, and opens them
 * on click. Each time parameters are set, it parses the segment into a category, checks the user's
 * permission for it, then looks up the category's display settings and loads its materials from
 * the service. The existence flag and the access flag combine into
 * _materialTypeValidAndUserHasAccess. A clicked material is downloaded, opened as a signed video
 * URL or opened as an external link, according to its document type, and each result opens in a
 * new tab.
 */
using SolsaTec.Client.Authorization;
using SolsaTec.Client.Extensions;
using SolsaTec.Client.Interop;
using SolsaTec.Client.Services;
using SolsaTec.Client.Services.Interfaces;
using BIPermissions.Models;
using SolsaTec.Shared;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.FeatureManagement;

namespace SolsaTec.Client.Pages.Materials;

[Authorize]
[Route("/materials/{materialcategoryparam}")]
public partial class SiteMaterials
{
    /// <summary>
    /// Set by the route parse; when the parse fails the value is the enum default, and LoadContent
    /// stops early because materialTypeExists is false.
    /// </summary>
    private MaterialCategory _materialCategory;
    
    [Parameter]
    public string? materialCategoryParam { get; set; }

    [Inject]
    public IAuthorizationHelper AuthHelper { get; set; }

    [Inject]
    public IMaterialService _materialService { get; set; }

    [Inject]
    public IFileHelper FileHelper { get; set; }
    
    [Inject]
    public IFeatureManager FeatureManager { get; set; }

    [Inject]
    public IClientConfigurationService Configuration { get; set; }
    [Inject] IHttpFeatureFlagService FeatureFlagService { get; set; } = null!;

    private bool _isLoading = true;

    /// <summary>
    /// Categories with no permission mapping count as accessible, so this reduces to whether the
    /// category is known and has a descriptor.
    /// </summary>
    private bool _materialTypeValidAndUserHasAccess => materialTypeExists && userHasAccess;

    private bool materialTypeExists { get; set; }
    private bool userHasAccess { get; set; }

    private MaterialTypeTier1Settings materialDescriptor { get; set; }

    /// <summary>
    /// A category parsed from the URL but missing here is treated as unknown by LoadContent.
    /// Duplicate entries for one category would make its SingleOrDefault lookup throw.
    /// </summary>
    private IReadOnlyList<MaterialTypeTier1Settings> MaterialDescriptors { get; } = new List<MaterialTypeTier1Settings>
    {
        new()
        {
            MaterialType = MaterialCategory.Compliance,
            Description = $"Specifically designed to help you protect your business. Download and use them today!",
            ShowSubCategoryFilter = true,
        },
        new()
        {
            MaterialType = MaterialCategory.Marketing,
            Description = $"Specifically designed to help you build your business. Download and use them today!",
            ShowSubCategoryFilter = true,
        },
        new()
        {
            MaterialType = MaterialCategory.ImportantUpdates,
            Description = $"Get the latest carrier and sales information here!",
            ShowSubCategoryFilter = false,
        },
        new()
        {
            MaterialType = MaterialCategory.SupportCenter,
            Description = $"Need Help? Get the Answers You Need Below.",
            ShowSubCategoryFilter = false,
        },
    };

    /// <summary>
    /// Requested thumbnail size, passed through to ListMaterials.
    /// </summary>
    int _thumbnailHeight = 300;
    int _thumbnailWidth = 231;

    protected override async Task OnParametersSetAsync()
    {
        // Case-insensitive, so "marketing" parses to Marketing. A numeric segment also parses, but
        // it then matches no descriptor and is rejected in LoadContent.
        materialTypeExists = Enum.TryParse(materialCategoryParam, true, out _materialCategory);
        // LoadContent computes userHasAccess again with the same mapping, so the final value comes
        // from that second check.
        await EnsureAuthorized();
        await LoadContent();
    }

    private async Task FetchMaterial(SiteMaterial material)
    {
        // In demo configuration every click does nothing. A document already downloading is
        // ignored, since only DownloadFile sets FetchingMaterial.
        if (Configuration.ClientConfiguration.IsDemo() || material.FetchingMaterial)
            return;
        switch (material.DocumentType)
        {
            case DocumentType.Document:
                await DownloadFile(material);
                break;
            case DocumentType.Video:
                await LaunchVideo(material);
                break;
            case DocumentType.ExternalLink:
                await FileHelper.OpenInNewTab(material.ExternalLinkUrl);
                break;
            default:
                // Any document type outside the three handled ones throws.
                throw new NotImplementedException();
        }
    }

    private async Task LaunchVideo(SiteMaterial material)
    {
        // 7200 seconds, so the video link is requested to expire after two hours.
        const int expirySeconds = 7200;
        var url = await _materialService.GetVideoUrl(material.DocumentId, _materialCategory, expirySeconds);
        await FileHelper.OpenInNewTab(url);
    }

    private async Task DownloadFile(SiteMaterial material)
    {
        // The flag is set and the page re-renders before the await, so the guard in FetchMaterial
        // blocks repeat clicks while the request runs.
        material.FetchingMaterial = true;
        StateHasChanged();
        try
        {
            var document = await _materialService.DownloadMaterial(material.DocumentId, _materialCategory);
            // The whole response body is read into memory and opened with the response's content
            // type.
            await FileHelper.OpenInNewTab(await document.Content.ReadAsByteArrayAsync(), "fileName",
                document.Content.Headers.ContentType.ToString());
        }
        finally
        {
            // The flag is reset even when the download or open throws, so the material can be
            // fetched again.
            material.FetchingMaterial = false;
        }
    }

    /// <summary>
    /// _materials is the full list from the service; _filteredMaterials is the list that is shown.
    /// </summary>
    List<SiteMaterial> _materials;
    List<SiteMaterial> _filteredMaterials;

    /// <summary>
    /// Replaces the shown list and forces a re-render, because the call can come from outside the
    /// normal render cycle.
    /// </summary>
    void SetFilter(List<SiteMaterial> filteredMaterials)
    {
        _filteredMaterials = filteredMaterials;
        StateHasChanged();
    }

    async Task LoadContent()
    {
        _isLoading = true;

        materialDescriptor = MaterialDescriptors.SingleOrDefault(x => x.MaterialType == _materialCategory);
        // A missing descriptor clears materialTypeExists, so the page shows the category as
        // unknown and skips the service call.
        if (!materialTypeExists || materialDescriptor is null)
        {
            materialTypeExists = false;
            _isLoading = false;
            return;
        }
        _materials = await _materialService.ListMaterials(_materialCategory, _thumbnailHeight, _thumbnailWidth);
        // Both fields point to one list, so the Remove below also drops the flyer from _materials.
        _filteredMaterials = _materials;
        // Matched by display name, ignoring case. Two items with that name would make
        // SingleOrDefault throw.
        var demoFlyer = _filteredMaterials.SingleOrDefault(x => x.DisplayName.Equals("Accessing the Business Builder Demo Site", StringComparison.OrdinalIgnoreCase));
        // Compliance, Marketing and ImportantUpdates each need their own permission. SupportCenter
        // and any other category is open.
        userHasAccess = _materialCategory switch
        {
            MaterialCategory.Compliance => await HasPermission(PermissionType.MaterialsCompliance),
            MaterialCategory.Marketing => await HasPermission(PermissionType.MaterialsMarketing),
            MaterialCategory.ImportantUpdates => await HasPermission(PermissionType.MaterialsImportantUpdates),
            _ => true
        };
        // The demo flyer stays visible only for users who hold the Demo permission.
        if (demoFlyer != null && !await HasPermission(PermissionType.Demo))
        {
            _filteredMaterials.Remove(demoFlyer);
        }

        _isLoading = false;
    }

    async Task EnsureAuthorized()
    {
        userHasAccess = _materialCategory switch
        {
            MaterialCategory.Compliance => await HasPermission(PermissionType.MaterialsCompliance),
            MaterialCategory.Marketing => await HasPermission(PermissionType.MaterialsMarketing),
            MaterialCategory.ImportantUpdates => await HasPermission(PermissionType.MaterialsImportantUpdates),
            _ => true
        };
    }
            
    async Task<bool> HasPermission(PermissionType permType) => await AuthHelper.CurrentUserHasPermissionAsync(permType);

    public class MaterialTypeTier1Settings
    {
        public MaterialCategory MaterialType { get; set; }
        public string Description { get; set; }
        public bool ShowSubCategoryFilter { get; set; }
    }
}
