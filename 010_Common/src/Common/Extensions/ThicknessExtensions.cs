using Xamarin.Forms;

namespace Common.Extensions
{
    public static class ThicknessExtensions
    {
        /// <summary>
        /// The two thicknesses side by side: each edge is the sum of both, as when a margin is
        /// pushed down by a bar above it.
        /// </summary>
        public static Thickness Add(this Thickness thickness, Thickness other)
        {
            return new Thickness(thickness.Left + other.Left, thickness.Top + other.Top, thickness.Right + other.Right, thickness.Bottom + other.Bottom);
        }
    }
}
