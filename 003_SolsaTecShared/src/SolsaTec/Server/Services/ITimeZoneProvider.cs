/*
 * Supplies a TimeZoneInfo for the time zone the server calls Central.
 */
using System;

namespace SolsaTec.Server.Services
{
    public interface ITimeZoneProvider
    {
        TimeZoneInfo GetTimeZoneInfoCentral();
    }
}
