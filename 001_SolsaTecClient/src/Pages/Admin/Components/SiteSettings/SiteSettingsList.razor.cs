/*
 * Renders a client's site-settings admin screen as a hand-built Blazor render tree, grouping
 * toggle rows under section headers inside MudGrid layouts. Four feature flags are read once
 * during initialization, and a loading placeholder is shown until they arrive. The contracting
 * section and some of its rows depend on those flags. Each toggle row receives the matching entry
 * from the shared Settings list, creating a disabled entry when none exists. Edits made in a row
 * come back through a callback that swaps the changed entry into that same list.
 */
using SolsaTec.Data;
using static SolsaTec.Shared.ClientConfigurationViewModel;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.FeatureManagement;
using MudBlazor;

namespace SolsaTec.Client.Pages.Admin.Components.SiteSettings
{
    [Authorize]
    public class SiteSettingsList : ComponentBase
    {
        /// <summary>
        /// When true, BuildRenderTree emits only the loading placeholder, so no section is drawn
        /// with flag fields that are still at their default of false.
        /// </summary>
        private bool _loading = false;
        private bool _newStatusReportsAuth;
        /// <summary>
        /// Gates the whole contracting section, so the three flags below have no visible effect
        /// while this one is false.
        /// </summary>
        private bool _contractingNavActive;
        private bool _provideFeedbackLinkActive;
        private bool _allowCommentsActive;
        private bool _contractingTrainingPage;

        [Parameter]
        public List<ClientSetting> Settings { get; set; }

        [Parameter]
        public Guid ClientConfigurationId { get; set; }

        [Inject]
        private IHttpFeatureFlagService FeatureFlagService { get; set; }

        [Inject]
        private IFeatureManager FeatureManager { get; set; }

        /// <summary>
        /// Sequence numbers are fixed literals per call site rather than counters, so Blazor's diff
        /// matches each header and grid across renders even when a flag changes which blocks are
        /// emitted.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (_loading)
            {
                builder.AddMarkupContent(0, "<span>Loading...</span>");
                return;
            }

            AddHeader(builder, 1, "Important Updates");
            AddGrid(builder, 2, grid =>
            {
                AddSiteSetting(grid, 0, "Important Updates", ClientSettingType.ImportantUpdates);
            });

            AddHeader(builder, 3, "Training");
            AddGrid(builder, 4, grid =>
            {
                grid.OpenComponent<TrainingConfig>(0);
                grid.CloseComponent();
            });

            AddHeader(builder, 5, "Submitted Analytics");
            AddGrid(builder, 6, grid =>
            {
                AddSiteSetting(grid, 0, "Business Overview", ClientSettingType.BusinessOverview);
                AddSiteSetting(grid, 1, "Agent Overview", ClientSettingType.AgentOverview);
                AddSiteSetting(grid, 2, "Personal Business", ClientSettingType.PersonalBusiness);
            });

            AddHeader(builder, 7, "Reports");
            AddGrid(builder, 8, grid =>
            {
                AddSiteSetting(grid, 0, "Contract Status Updates Report", ClientSettingType.ContractStatusUpdatesReport);
                AddSiteSetting(grid, 1, "Annuity Status Updates Report", ClientSettingType.AnnuityStatusUpdatesReport);
                AddSiteSetting(grid, 2, "Issued Annuity Business Report", ClientSettingType.IssuedAnnuityBusinessReport);
                grid.OpenComponent<CaseNoteConfig>(3);
                grid.CloseComponent();
                AddSiteSetting(grid, 4, "Inforce Life Business Report", ClientSettingType.InforceLifeBusinessReport);
            });

            // The conditional contracting rows keep their own sequence numbers 1, 2 and 3 even
            // when earlier ones are skipped. If only the comments flag is on, the rows carry
            // numbers 0 and 3, and the gap is allowed.
            if (_contractingNavActive)
            {
                AddHeader(builder, 9, "Contracting");
                AddGrid(builder, 10, grid =>
                {
                    AddSiteSetting(grid, 0, "Contracts", ClientSettingType.Contracts);
                    if (_contractingTrainingPage)
                    {
                        AddSiteSetting(grid, 1, "Training Materials", ClientSettingType.TrainingMaterials);
                    }
                    if (_provideFeedbackLinkActive)
                    {
                        AddSiteSetting(grid, 2, "Provide Feedback", ClientSettingType.ProvideFeedback);
                    }
                    if (_allowCommentsActive)
                    {
                        AddSiteSetting(grid, 3, "Contracting Comments", ClientSettingType.ContractingComments);
                    }
                });
            }

            AddHeader(builder, 11, "Financials");
            AddGrid(builder, 12, grid =>
            {
                AddSiteSetting(grid, 0, "Commission Statement", ClientSettingType.CommissionStatement);
                AddSiteSetting(grid, 1, "Production Report", ClientSettingType.ProductionReport);
                AddSiteSetting(grid, 2, "KPI's", ClientSettingType.Kpis);
                AddSiteSetting(grid, 3, "Business Plan Dashboard", ClientSettingType.BusinessPlanDashboard);
            });

            AddHeader(builder, 13, "Marketing");
            AddGrid(builder, 14, grid =>
            {
                grid.OpenComponent<MarketingConfig>(0);
                grid.CloseComponent();
            });

            AddHeader(builder, 15, "Compliance");
            AddGrid(builder, 16, grid =>
            {
                grid.OpenComponent<ComplianceConfig>(0);
                grid.CloseComponent();
            });

            AddHeader(builder, 17, "eApp");
            AddGrid(builder, 18, grid =>
            {
                grid.OpenComponent<FirelightConfig>(0);
                grid.CloseComponent();
                grid.OpenComponent<IgoConfig>(1);
                grid.CloseComponent();
            });

            AddHeader(builder, 19, "Annuity Sales Tools");
            AddGrid(builder, 20, grid =>
            {
                // This is the only row that passes a description, so it is the only SiteSetting
                // that gets the Description attribute.
                AddSiteSetting(grid, 0, "Annuity Rate Watch Link", ClientSettingType.AnnuityRateWatchLink,
                    "*Note: Annuity Rate Watch Link will always show for internal (Fabrikam) users. This specific setting only reflects what <u>external</u> users will see.");
                AddSiteSetting(grid, 1, "Annuity Specs Link", ClientSettingType.AnnuitySpecsLink);
                AddSiteSetting(grid, 2, "Journey Guide Link", ClientSettingType.JourneyGuideLink);
                AddSiteSetting(grid, 3, "Journey Guide Demo Link", ClientSettingType.JourneyGuideDemoLink);
            });

            AddHeader(builder, 21, "Life Sales Tools");
            AddGrid(builder, 22, grid =>
            {
                AddSiteSetting(grid, 0, "Ensight Quote Link", ClientSettingType.EnsightQuoteLink);
                AddSiteSetting(grid, 1, "Ensight Presentation Link", ClientSettingType.EnsightPresentationLink);
                AddSiteSetting(grid, 2, "LifePipe Quote Link", ClientSettingType.LifePipeQuoteLink);
                AddSiteSetting(grid, 3, "Fex Link", ClientSettingType.FexLink);
                AddSiteSetting(grid, 4, "iPipeline Forms Link", ClientSettingType.IPipelineFormsLink);
                AddSiteSetting(grid, 5, "Winflex Link", ClientSettingType.WinflexLink);
                AddSiteSetting(grid, 6, "iPipeline Products Link", ClientSettingType.IPipelineProductsLink);
                AddSiteSetting(grid, 7, "iPipeline Needs Analysis Link", ClientSettingType.IPipelineNeedsAnalysisLink);
            });

            AddHeader(builder, 23, "Recruiting");
            AddGrid(builder, 24, grid =>
            {
                AddSiteSetting(grid, 0, "Recruiting (Demo Site)", ClientSettingType.RecruitingDemoSite);
            });
        }

        /// <summary>
        /// The title is placed into markup content without encoding, so it is rendered as HTML
        /// rather than as plain text.
        /// </summary>
        private static void AddHeader(RenderTreeBuilder builder, int sequence, string title)
        {
            builder.AddMarkupContent(sequence, $"<div class=\"setting-header\"><h4>{title}</h4></div>");
        }

        /// <summary>
        /// The region gives the grid its own sequence space, so the child fragment's numbers
        /// starting at 0 never collide with the outer header and grid numbers.
        /// </summary>
        private static void AddGrid(RenderTreeBuilder builder, int sequence, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudGrid>(0);
            builder.AddAttribute(1, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Each call is wrapped in its own region, so every row can number its attributes from 0 to
        /// 4 no matter which sequence number the caller gave it.
        /// </summary>
        private void AddSiteSetting(RenderTreeBuilder builder, int sequence, string name, ClientSettingType type, string description = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<SiteSetting>(0);
            builder.AddAttribute(1, "Name", name);
            // This call can add a new entry to Settings while rendering is in progress, which is
            // why the list grows on the first render.
            builder.AddAttribute(2, "ClientSetting", GetSettingValue(type));
            // The attribute is left out rather than sent as null, so SiteSetting keeps its own
            // default Description for every row except the annuity rate watch link.
            if (description != null)
            {
                builder.AddAttribute(3, "Description", description);
            }
            // Because the callback's receiver is this component, Blazor re-renders it after
            // OnSettingUpdated runs, and the replaced entry is then passed back to the row.
            builder.AddAttribute(4, "SettingUpdated", EventCallback.Factory.Create<ClientSetting>(this, OnSettingUpdated));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Blazor renders once at the first incomplete await, so setting _loading first makes that
        /// render show the placeholder. The flag checks then run one after another, and a second
        /// render follows after _loading is cleared.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _loading = true;
            _contractingNavActive = await FeatureFlagService.IsEnabledAsync("CT-65-Contracting-Menu");
            _provideFeedbackLinkActive = await FeatureFlagService.IsEnabledAsync("CT-357-Menu-Item-For-Provide-Feedback");
            _contractingTrainingPage = await FeatureFlagService.IsEnabledAsync("CT-341-contracting-training-page");
            _allowCommentsActive = await FeatureFlagService.IsEnabledAsync("CT-445-Contracting-Comments-Site-Setting");

            _loading = false;
        }

        /// <summary>
        /// Settings must not be null here. It returns the first entry whose Type matches. For
        /// example, if Settings holds only ImportantUpdates, rendering the Business Overview row
        /// appends a disabled BusinessOverview entry tied to ClientConfigurationId. Later renders
        /// find that entry instead of adding another one.
        /// </summary>
        private ClientSetting GetSettingValue(ClientSettingType type)
        {
            var setting = Settings.FirstOrDefault(s => s.Type == type);
            if (setting == null)
            {
                setting = new ClientSetting()
                {
                    ClientConfigurationId = ClientConfigurationId,
                    Enabled = false,
                    Type = type
                };
                Settings.Add(setting);
            }

            return setting;
        }

        /// <summary>
        /// First throws when no entry has the incoming Type. Every rendered row got an entry from
        /// GetSettingValue, so a callback from a rendered row always finds one. If several entries
        /// share a Type, only the first is replaced.
        /// </summary>
        protected void OnSettingUpdated(ClientSetting setting)
        {
            var item = Settings.First(s => s.Type == setting.Type);
            var index = Settings.IndexOf(item);
            // The entry is replaced at its existing index, so the list keeps its order and length.
            Settings[index] = setting;
        }
    }
}
