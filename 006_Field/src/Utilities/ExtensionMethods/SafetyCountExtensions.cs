/*
 * Checks whether a SafetyCount and a RedGreenCounterValue hold the same counts. Two nulls are
 * equal, and exactly one null is unequal. Otherwise both red and green must match.
 */
using Common.Models;
using Field.Service;

namespace Field.Utilities.ExtensionMethods
{
    public static class SafetyCountExtensions
    {
        public static bool IsEqual(this SafetyCount safetyCount, RedGreenCounterValue rgCount)
        {
            if (safetyCount == null && rgCount != null)
                return false;
            if (rgCount == null && safetyCount != null)
                return false;
            if (safetyCount == null && rgCount == null)
                return true;
            return safetyCount.Red == rgCount.RedCountValue && safetyCount.Green == rgCount.GreenCountValue;
        }
    }
}
