/*
 * Compares two DateTime values field by field and treats them as equal when they match down to the
 * whole second.
 */
using System;
namespace TormeVan.Common.Extensions
{
	public static class DateTimeComparisonExtensions
	{
        public static bool EqualsUptoSeconds(this DateTime dateTime, DateTime dateTimeToCompare)
        {
            // Kind is never compared and sub-second ticks are ignored, so 10:15:30.100 and
            // 10:15:30.900 on the same day return true.
            if (dateTime.Date != dateTimeToCompare.Date)
            {
                return false;
            }
            if (dateTime.Hour != dateTimeToCompare.Hour)
            {
                return false;
            }
            if (dateTime.Minute != dateTimeToCompare.Minute)
            {
                return false;
            }
            if (dateTime.Second != dateTimeToCompare.Second)
            {
                return false;
            }
            return true;
        }
    }
}
