/*
 * Returns US Central time, trying the IANA id first and falling back to the Windows id.
 */
namespace SolsaTec.Server.Services
{
    public class TimeZoneProvider : ITimeZoneProvider
    {
        public TimeZoneInfo GetTimeZoneInfoCentral() =>
            TimeZoneInfo.TryFindSystemTimeZoneById("America/Chicago", out var zone) ? zone : TimeZoneInfo.FindSystemTimeZoneById("Central Standard Time");
    }
}
