/*
 * Checks the conversion between DateTime and the service's SimpleDateTime. ToSimpleDateTime keeps
 * the time to the minute and drops the seconds, ToSimpleDate keeps only the calendar day, and a
 * null on either side converts to null.
 */
using System;
using Field.Service;
using Field.Utilities.ExtensionMethods;
using Xunit;

namespace Field.Tests.Field
{
    public class DateExtensionsTests
    {
        [Fact]
        public void SimpleDateTimeKeepsTheMinuteAndDropsTheSeconds()
        {
            var simple = new DateTime(2021, 3, 5, 14, 30, 45).ToSimpleDateTime();

            Assert.Equal(new DateTime(2021, 3, 5, 14, 30, 0), simple.ToDateTime());
        }

        [Fact]
        public void SimpleDateDropsTheTimeOfDay()
        {
            var simple = ((DateTime?)new DateTime(2021, 3, 5, 14, 30, 45)).ToSimpleDate();

            Assert.Equal(new DateTime(2021, 3, 5), simple.ToDateTime());
        }

        [Fact]
        public void NoDateStaysNoDate()
        {
            Assert.Null(((DateTime?)null).ToSimpleDateTime());
            Assert.Null(((DateTime?)null).ToSimpleDate());
            Assert.Null(((SimpleDateTime)null).ToDateTime());
        }
    }
}
