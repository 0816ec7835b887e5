/*
 * Picks the latest or earliest of an array of optional DateTimes, returning a non-null DateTime.
 */
using System;

namespace SolsaTec.Shared
{
    public interface IDateHelper
    {
        DateTime GetMostRecentDateTime(DateTime?[] dateTimes);
        DateTime GetOldestDateTime(DateTime?[] dateTimes);
    }
}
