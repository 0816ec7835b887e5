/*
 * Profile section for choosing the subscriber's time zone from the US zones in the tz database.
 * Whenever parameters are set, the selection resets to the subscriber's zone. Saving creates a
 * subscriber when none exists, or updates the existing one's zone. It then raises
 * SubscriberChanged, closes the editor and returns a success response.
 */
using SolsaTec.Client.Services;
using SolsaTec.Shared;
using SolsaTec.Client.Shared.User;
using SolsaTec.Shared.OpenApiClients.Notifications;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using NodaTime.TimeZones;

namespace SolsaTec.Client.Pages.ProfileSections;

[Authorize]
public partial class TimeZonePreference
{
    [Parameter] public SubscriberDto? Subscriber { get; set; }
    [Parameter] public UserAccount UserAccount { get; set; } = null!;
    [Parameter] public EventCallback<ProfileChangeResponse?> OnSaveCallback { get; set; }
    [Parameter] public EventCallback<SubscriberDto?> SubscriberChanged { get; set; }
    [Inject] public INotificationsClient NotificationsClient { get; set; } = null!;
    [Inject] public INotificationsService NotificationsService { get; set; } = null!;
    private string _selectedTimeZone = null!;
    private bool _showTimeZoneEditor;
    
    public struct TimeZoneOption
    {
        public TimeZoneOption(TzdbZoneLocation zone)
        {
            Value = zone.ZoneId;
            Text = TimeZoneDisplayName(zone.ZoneId);
        }
        public string Value { get; }
        public string Text { get; }
    }
    /// <summary>
    /// Built once per component instance, from the zone locations that list the US country code,
    /// compared without regard to case.
    /// </summary>
    private readonly IReadOnlyList<TimeZoneOption> _timeZoneOptions = TzdbDateTimeZoneSource.Default.ZoneLocations
        .Where(zone => zone.CountryCode.Equals("US", StringComparison.OrdinalIgnoreCase))
        .Select(zone => new TimeZoneOption(zone))
        .ToList();

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        ResetViewModel();
    }

    private void ResetViewModel()
    {
        // America/Chicago is used when there is no subscriber or the subscriber has no zone.
        _selectedTimeZone = Subscriber?.TimeZone ?? "America/Chicago";
    }

    /// <summary>
    /// Discards the unsaved choice by reloading it from Subscriber.
    /// </summary>
    private void CancelAndClose()
    {
        _showTimeZoneEditor = false;
        ResetViewModel();
    }

    private async Task<ProfileChangeResponse?> SaveTimeZone()
    {
        if (Subscriber is null)
        {
            // With no subscriber yet, one is created with the selected zone. It is stored in the
            // parameter property and reported to the parent through SubscriberChanged.
            Subscriber = await NotificationsService.CreateBusinessBuilderSubscriber(UserAccount, _selectedTimeZone);
        }
        else
        {
            await NotificationsClient.SetSubscriberTimezoneAsync(Subscriber.Id, _selectedTimeZone);
        }
        // Keeps the local object in step with the saved value before the parent is notified.
        Subscriber.TimeZone = _selectedTimeZone;
        await NotifyAboutSubscriberUpdate();
        _showTimeZoneEditor = false;
        return new ProfileChangeResponse() { Success = true, Message = "Time Zone successfully set." };
    }
    
    private Task NotifyAboutSubscriberUpdate()
    {
        return SubscriberChanged.InvokeAsync(Subscriber);
    }

    /// <summary>
    /// Used only for option text, so "America/New_York" shows as "America/New York" while Value
    /// keeps the raw ID.
    /// </summary>
    private static string TimeZoneDisplayName(string timeZoneId) => timeZoneId.Replace('_', ' ');
}
