using System;
using System.Collections.Generic;
using RalsaRo.Geometry2D;

namespace Common.BitmapFont
{
    /// <summary>
    /// A bitmap font: the glyph advances of its characters, as fractions of the font size, and the
    /// line height. Characters the font has no glyph for advance by DefaultAdvance.
    /// </summary>
    public class TextRenderer
    {
        public const float DefaultAdvance = 0.55f;

        readonly Dictionary<char, float> _advances;

        public string Name { get; }

        /// <summary>
        /// Height of a line as a fraction of the font size.
        /// </summary>
        public float LineHeight { get; }

        public TextRenderer(string name, IDictionary<char, float> advances = null, float lineHeight = 1.2f)
        {
            Name = name;
            _advances = advances != null ? new Dictionary<char, float>(advances) : new Dictionary<char, float>();
            LineHeight = lineHeight;
        }

        public float GetAdvance(char c)
        {
            return _advances.TryGetValue(c, out var advance) ? advance : DefaultAdvance;
        }

        /// <summary>
        /// Size in pixels of text at fontSize pixels: the widest line by the number of lines.
        /// </summary>
        public Int2 GetTextSize(string text, float fontSize)
        {
            if (string.IsNullOrEmpty(text))
            {
                return new Int2(0, 0);
            }

            var lines = text.Split('\n');
            float widest = 0;
            foreach (var line in lines)
            {
                float width = 0;
                foreach (var c in line)
                {
                    width += GetAdvance(c);
                }
                widest = Math.Max(widest, width);
            }
            return new Int2((int)Math.Ceiling(widest * fontSize), (int)Math.Ceiling(lines.Length * LineHeight * fontSize));
        }

        /// <summary>
        /// As GetTextSize; without a font every character takes DefaultAdvance.
        /// </summary>
        public static Int2 Measure(TextRenderer font, string text, float fontSize)
        {
            return (font ?? s_default).GetTextSize(text, fontSize);
        }

        static readonly TextRenderer s_default = new TextRenderer("default");
    }
}
