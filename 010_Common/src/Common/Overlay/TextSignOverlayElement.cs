using System.Collections.Generic;
using Common.BitmapFont;
using RalsaRo.Geometry2D;
using TileEngine.TileProvider;

namespace Common.Overlay
{
    /// <summary>
    /// Text labels at map positions, measured and drawn with one bitmap font. TextSize is the
    /// font size in pixels, multiplied by the scale given at construction.
    /// </summary>
    public class TextSignOverlayElement : OverlayElementBase
    {
        public class Sign
        {
            public string Text { get; set; }
            public Double2 Position { get; set; }
            public uint Color { get; set; }
            public bool Centered { get; set; }
            public float? Rotation { get; set; }
            public uint BackgroundColor { get; set; }

            /// <summary>
            /// Size of the text in pixels at the element's text size.
            /// </summary>
            public Int2 TextSize { get; set; }

            /// <summary>
            /// The GPU mesh of the sign's plate, built by the renderer.
            /// </summary>
            public object TriangleMesh { get; set; }
        }

        public const float DefaultTextSize = 14;

        readonly float _scale;

        public TextRenderer Font { get; }

        public List<Sign> Signs { get; } = new List<Sign>();

        public TextDrawingMode DrawingMode { get; set; } = TextDrawingMode.Full;

        /// <summary>
        /// Size of the view in pixels the signs are laid out in.
        /// </summary>
        public Int2 ViewSize { get; set; } = new Int2(1, 1);

        public uint TextColor { get; set; } = 0xFF000000;

        public float TextSize { get; set; } = DefaultTextSize;

        /// <summary>
        /// The GPU mesh of all sign texts, built by the renderer.
        /// </summary>
        public object TextMeshGPU { get; set; }

        public TextSignOverlayElement(TileProviderBase tileProvider, TextRenderer font, float scale = 1) : base(tileProvider)
        {
            Font = font;
            _scale = scale;
        }

        /// <summary>
        /// Adds a sign; a centred sign is centred on position, otherwise it starts there.
        /// </summary>
        public Sign AddSign(string text, Double2 position, uint color, bool center = false, float? rotation = null, uint backgroundColor = 0)
        {
            var sign = new Sign
            {
                Text = text ?? string.Empty,
                Position = position,
                Color = color,
                Centered = center,
                Rotation = rotation,
                BackgroundColor = backgroundColor,
                TextSize = GetTextSize(text)
            };
            Signs.Add(sign);
            IsDirty = true;
            return sign;
        }

        public void ClearSigns()
        {
            Signs.Clear();
            IsDirty = true;
        }

        /// <summary>
        /// Size in pixels of text at this element's text size.
        /// </summary>
        public Int2 GetTextSize(string text)
        {
            return TextRenderer.Measure(Font, text, TextSize * _scale);
        }

        /// <summary>
        /// Size in pixels of a sign's plate: the text plus a margin of half a line on each side.
        /// </summary>
        public Int2 GetSignTextSize(string text)
        {
            var size = GetTextSize(text);
            int margin = (int)System.Math.Ceiling(TextSize * _scale * 0.5f);
            return new Int2(size.X + 2 * margin, size.Y + margin);
        }
    }
}
