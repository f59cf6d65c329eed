/*
 * Converts between DateTime and the service's SimpleDate and SimpleDateTime types, and compares
 * them. Each nullable overload returns null for null input and otherwise calls the non-nullable
 * overload. The IsEqual methods treat two nulls as equal and exactly one null as unequal.
 */
using System;
using Field.Service;

namespace Field.Utilities.ExtensionMethods
{
    public static class DateExtensions
    {
        public static DateTime? ToDateTime(this SimpleDateTime date)
        {
            if (date == null)
                return null;
            // Seconds are set to zero, so a DateTime taken to SimpleDateTime and back loses its
            // seconds: 14:35:42 comes back as 14:35:00. Out-of-range fields make the DateTime
            // constructor throw ArgumentOutOfRangeException.
            return new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, 0);
        }

        public static DateTime? ToDateTime(this SimpleDate date)
        {
            if (date == null)
                return null;
            return new DateTime(date.Year, date.Month, date.Day);
        }

        public static SimpleDate ToSimpleDate(this DateTime? date)
        {
            if (date == null)
                return null;
            return date.GetValueOrDefault().ToSimpleDate();
        }

        public static SimpleDate ToSimpleDate(this DateTime date)
        {
            return new SimpleDate { Day = date.Day, Month = date.Month, Year = date.Year };
        }

        public static SimpleDateTime ToSimpleDateTime(this DateTime? date)
        {
            if (date == null)
                return null;
            return date.GetValueOrDefault().ToSimpleDateTime();
        }

        public static SimpleDateTime ToSimpleDateTime(this DateTime date)
        {
            return new SimpleDateTime { Day = date.Day, Month = date.Month, Year = date.Year, Hour = date.Hour, Minute = date.Minute };
        }

        /// <summary>
        /// The time of day in other is ignored, so 3 May 10:00 equals a SimpleDate of 3 May.
        /// </summary>
        public static bool IsEqual(this SimpleDate date, DateTime? other)
        {
            if (date == null && other != null)
                return false;
            if (date != null && other == null)
                return false;
            // When both sides are null, every lifted comparison is null == null, which is true, so
            // the method returns true.
            return other?.Day == date?.Day && other?.Month == date?.Month && other?.Year == date?.Year;
        }

        /// <summary>
        /// Seconds are not compared, so 14:35:59 equals a SimpleDateTime of 14:35.
        /// </summary>
        public static bool IsEqual(this SimpleDateTime date, DateTime? other)
        {
            if (date == null && other != null)
                return false;
            if (date != null && other == null)
                return false;
            return other?.Day == date?.Day && other?.Month == date?.Month && other?.Year == date?.Year && other?.Hour == date?.Hour && other?.Minute == date?.Minute;
        }
    }
}
