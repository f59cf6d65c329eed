/*
 * Numbers project unit kinds explicitly and contiguously from NoUnit = 0 to CultureDecimal = 17,
 * so a field left at its default reads as NoUnit.
 */
using System.Diagnostics.CodeAnalysis;

namespace Field.Service
{
    /// <summary>
    /// Defines types of ProjectUnits.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum UnitTypeEnum
    {
        NoUnit = 0,
        Currency = 1,
        Length = 2,
        /// <summary>
        /// Weight
        /// </summary>
        Mass = 3,
        Time = 4,
        Area = 5,
        Speed = 6,
        Filesize = 7,
        Percentage = 8,
        Custom = 9,
        Amount = 10,
        Volume = 11,
        Energy = 12,
        EnergyPerArea = 13,
        VolumePerArea = 14,
        HeatConsumption = 15,
        HeatConsumptionPerArea = 16,
        CultureDecimal = 17
    }
}
