/*
 * Two time scales with explicit values: Hours is 1, Minutes is 2.
 */
namespace Common.Droid.Controls
{
    public enum TimeScaleEnum
    {
        Hours = 1,
        Minutes = 2,
    }
}
