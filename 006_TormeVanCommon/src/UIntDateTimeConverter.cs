using System;

namespace TormeVan.Common
{
    /// <summary>
    /// Converts between DateTime and the packed date word plus milliseconds-of-day used by the
    /// controller.
    /// </summary>
    public static class UIntDateTimeConverter
    {
        public static DateTime GetDateTime(uint DateUINT, uint TimeUINT)
        {
            // The date is packed as day in bits 0-4, month-1 in bits 5-8, and year from bit 9
            // upward. For example, (2024<<9)|(2<<5)|15 is 15 March 2024.
            uint Day = DateUINT & 31;
            uint Month = ((DateUINT >> 5) & 15) + 1;
            uint Year = DateUINT >> 9;

            DateTime myDateTime = new DateTime();

            // A zero time also yields DateTime.MinValue, so a timestamp at exactly midnight reads
            // as "no date".
            if (DateUINT != 0 && TimeUINT != 0 && Day != 0 && Month != 0 && Year != 0) // if int is not zero, convert int to DateTime
            {
                // The result is built up from year 1 by adding offsets. An invalid day, such as 31
                // in a 30-day month, rolls over into the next month instead of throwing.
                var newDateTime = myDateTime.AddYears((int)Year - 1);

                newDateTime = newDateTime.AddMonths((int)Month - 1);

                newDateTime = newDateTime.AddDays(Day - 1);

                myDateTime = newDateTime.AddMilliseconds(TimeUINT); // sleMsToday was 1 on Jan 1st, 2017 - belt and braces - we want a zero time stamp in this case.
            }

            return myDateTime;
        }

        public static UInt32 GetUintDate(DateTime dateTime)
        {
            int Day = dateTime.Date.Day & 31;
            UInt32 Month = (UInt32)(((dateTime.Date.Month - 1) & 15) << 5);
            // Only the year is shifted, by 9 bits. Anything above bit 31 is lost in the uint cast.
            UInt32 Year = (UInt32)(dateTime.Date.Year << 9);
            return (UInt32)(Day | Month | Year);
        }

        public static UInt32 GetUintTime(DateTime dateTime)
        {
            // Sub-millisecond parts are truncated. A full day fits in 86,400,000, well within
            // uint.
            return (UInt32)(dateTime.TimeOfDay.TotalMilliseconds);
        }
    }
}
