/*
 * Stores a date as three integers with no range checks, so values such as Month 13 or Day 0 are
 * kept exactly as given.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
    /// <summary>
    /// Date without a time part.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class SimpleDate
    {
        public int Year { get; set; }

        public int Month { get; set; }

        public int Day { get; set; }
    }
}
