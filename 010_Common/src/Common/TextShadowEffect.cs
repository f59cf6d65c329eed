using Xamarin.Forms;

namespace Common
{
    /// <summary>
    /// A shadow behind a label's text; drawn by the platform's "Common.TextShadowEffect".
    /// </summary>
    public class TextShadowEffect : RoutingEffect
    {
        public float Radius { get; set; }
        public Color Color { get; set; } = Color.Black;
        public float DistanceX { get; set; }
        public float DistanceY { get; set; }

        public TextShadowEffect() : base("Common.TextShadowEffect")
        {
        }
    }
}
