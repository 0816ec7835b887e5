/*
 * Carries a tenant's configuration: identity, site type, branding and Firelight link fields, plus
 * two lists of settings. Helper methods answer on/off and site-type questions from those values
 * alone. The smaller classes below each pair an Id with the few fields of one editor.
 */
using SolsaTec.Data;
using SolsaTec.Shared.Enums;

namespace SolsaTec.Shared
{
    /// <summary>
    /// The configuration of one tenant (wholesaler site), as the server hands it out.
    /// </summary>
    public class ClientConfigurationViewModel : ITenantReference
    {
        public Guid Id { get; set; }
        public string WholesalerId { get; set; }
        public string WholesalerName { get; set; }
        public string ClientClaim { get; set; }
        public string RedirectUri { get; set; }
        /// <summary>
        /// This is the only field the Is... site-type checks below read.
        /// </summary>
        public WholesalerSiteTypes SiteType { get; set; }
        public string LogoUrl { get; set; }
        public string AccentColor { get; set; }
        public string FirelightUrl { get; set; }
        public string FirelightLinkText { get; set; }
        public string FirelightPrefix { get; set; }
        public string FirelightBrandingId { get; set; }
        /// <summary>
        /// Both lists start empty, so the helpers work on a freshly created object without a null
        /// check.
        /// </summary>
        public List<ClientSetting> Settings { get; set; } = new();
        public List<ClientConfigurationSetting> ClientConfigurationSettings { get; set; } = new();

        /// <summary>
        /// Returns true only if some entry has this type and is enabled. An enabled entry counts
        /// even when a disabled entry of the same type is also present, and an empty list gives
        /// false.
        /// </summary>
        public bool IsSettingEnabled(ClientSettingType type) => Settings.Any(s => s.Type == type && s.Enabled);

        /// <summary>
        /// Uses the same rule by category: any one enabled entry stored under the category is
        /// enough. The category comes from the entry's own Category field and is not derived from
        /// its Type.
        /// </summary>
        public bool HasSettingCategory(ClientSettingCategory category) => Settings.Any(s => s.Category == category && s.Enabled);

        /// <summary>
        /// Each site-type check is a plain equality on SiteType; no other field affects it.
        /// </summary>
        public bool IsGARVOLIN() => SiteType == WholesalerSiteTypes.GARVOLIN;

        public bool IsInternal() => SiteType == WholesalerSiteTypes.Internal;

        public bool IsDemo() => SiteType == WholesalerSiteTypes.Demo;

        public bool IsWholesaler() => SiteType == WholesalerSiteTypes.Wholesaler;

        public bool IsDirect() => SiteType == WholesalerSiteTypes.Direct;

        /// <summary>
        /// One on/off entry. It stores Category alongside Type, which is what HasSettingCategory
        /// matches on.
        /// </summary>
        public class ClientSetting
        {
            public ClientSettingType Type { get; set; }
            public ClientSettingCategory Category { get; set; }
            public bool Enabled { get; set; }
            public Guid ClientConfigurationId { get; set; }
        }

        /// <summary>
        /// A typed key/value entry kept apart from the on/off Settings. None of the helper methods
        /// above read these entries.
        /// </summary>
        public class ClientConfigurationSetting
        {
            public ClientConfigurationSettingTypes Type { get; set; }
            public string Value { get; set; }
        }
    }

    // Bodies of the site-settings editors (PUT ClientConfiguration/{LifeCaseNote|ComplianceMaterials|...}).
    public class CaseNoteClientConfigurationViewModel
    {
        public Guid Id { get; set; }
        public bool IsReportEnabled { get; set; }
        public bool IsNoteEnabled { get; set; }
        public string CaseNoteNotificationEmail { get; set; }
    }

    public class ComplianceMaterialsClientConfigurationViewModel
    {
        public Guid Id { get; set; }
        public bool IsEnabled { get; set; }
        public bool UseBIBrandedMaterials { get; set; }
    }

    public class MarketingMaterialsClientConfigurationViewModel
    {
        public Guid Id { get; set; }
        public bool IsEnabled { get; set; }
        public bool UseBIBrandedMaterials { get; set; }
    }

    public class TrainingMaterialsClientConfigurationViewModel
    {
        public Guid Id { get; set; }
        public bool IsEnabled { get; set; }
        public bool EnableTrainingSSO { get; set; }
    }

    public class FirelightClientConfigurationViewModel
    {
        public Guid Id { get; set; }
        public string FirelightUrl { get; set; }
        public string FirelightPrefix { get; set; }
        public string FirelightBrandingId { get; set; }
        public string FirelightLinkText { get; set; }
        /// <summary>
        /// Nullable, so an editor can send no selection at all.
        /// </summary>
        public ClientSettingType? FirelightSelectedOption { get; set; }
    }

    public class IgoClientConfigurationViewModel
    {
        public Guid Id { get; set; }
        public string Value { get; set; }
    }
}
