// Stands in for LibTessDotNet's WindingRule: which regions of overlapping contours are inside.
namespace LibTessDotNet
{
    public enum WindingRule
    {
        EvenOdd,
        NonZero,
        Positive,
        Negative,
        AbsGeqTwo
    }
}
