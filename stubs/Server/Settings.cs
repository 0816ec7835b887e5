// The stand-in server's own settings (appsettings.json, or --Key=value on the command line): the tenant served this
// run ("Tenant" picks one entry of "Tenants") and the one signed-in user ("User").
using Microsoft.Extensions.Configuration;

namespace SolsaTec.StandIn;

public class TenantSettings
{
    public string Id { get; set; }
    public string WholesalerId { get; set; }
    public string WholesalerName { get; set; }
    public string SiteType { get; set; }
    public string LogoUrl { get; set; }
    public string AccentColor { get; set; }
    public string FirelightUrl { get; set; }
    public string FirelightLinkText { get; set; }
    public string FirelightPrefix { get; set; }
    public string FirelightBrandingId { get; set; }
    public List<Setting> Settings { get; set; } = new();
    public List<Setting> ClientConfigurationSettings { get; set; } = new();

    public class Setting
    {
        public string Type { get; set; }
        public string Category { get; set; }
        public bool Enabled { get; set; } = true;
        public string Value { get; set; }
    }
}

public class UserSettings
{
    public string Sub { get; set; }
    [ConfigurationKeyName("given_name")] public string GivenName { get; set; }
    [ConfigurationKeyName("family_name")] public string FamilyName { get; set; }
    public string Email { get; set; }
    public string Username { get; set; }
    public string ContactId { get; set; }
    public List<string> Roles { get; set; } = new();
    public List<string> Amr { get; set; } = new();
    public List<string> Permissions { get; set; } = new();
    public List<string> ApplicationRoles { get; set; } = new();
    public List<string> OrganizationRoles { get; set; } = new();
    public List<SsoAccount> SsoAccounts { get; set; } = new();
    /// <summary>Set when the user works as the associate of another user (claims associateof_*).</summary>
    public Associate AssociateOf { get; set; }

    public class SsoAccount
    {
        public string SsoType { get; set; }
        public string Username { get; set; }
        public List<string> RepCodes { get; set; }
    }

    public class Associate
    {
        public string UserId { get; set; }
        public string ContactId { get; set; }
        public string Email { get; set; }
    }

    public string SsoUsername(string ssoType) =>
        SsoAccounts.FirstOrDefault(a => string.Equals(a.SsoType, ssoType, StringComparison.OrdinalIgnoreCase))?.Username;
}

public static class Settings
{
    public static string TenantName(this IConfiguration config) => config["Tenant"] ?? "wholesaler";

    public static TenantSettings Tenant(this IConfiguration config) =>
        config.GetSection("Tenants:" + config.TenantName()).Get<TenantSettings>()
        ?? throw new InvalidOperationException($"No settings Tenants:{config.TenantName()}");

    public static UserSettings User(this IConfiguration config) => config.GetSection("User").Get<UserSettings>() ?? new();

    /// <summary>A value of the client's configuration (section ClientSettings), e.g. "ClientConfiguration:SSOEndpoint".</summary>
    public static string Client(this IConfiguration config, string key) => config["ClientSettings:" + key];

    /// <summary>
    /// The number the client's enum gives a member that the settings name (a number is taken as it is). The enums are
    /// the client's own (SolsaTec.Shared, which the server references), so the settings stay right if they are renumbered.
    /// </summary>
    public static int EnumValue(string enumType, string value)
    {
        if (string.IsNullOrEmpty(value)) return 0;
        if (int.TryParse(value, out var number)) return number;
        var type = Type.GetType(enumType + ", SolsaTec.Shared")
            ?? throw new InvalidOperationException($"{enumType} is not loaded; give \"{value}\" as a number");
        return Convert.ToInt32(Enum.Parse(type, value, ignoreCase: true));
    }
}
