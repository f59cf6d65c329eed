// Stands in for Syncfusion.Pdf.Graphics' PdfFont: the font a form field shows its text in (name and size, as
// the field's default appearance gives them; size 0 means "fit the field").
namespace Syncfusion.Pdf.Graphics
{
    public class PdfFont
    {
        public PdfFont(string name, float size)
        {
            Name = name;
            Size = size;
        }

        public string Name { get; }
        public float Size { get; }

        /// <summary>The PDF default appearance operators for this font in black.</summary>
        internal string ToDefaultAppearance()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "/{0} {1} Tf 0 g", Name.TrimStart('/'), Size);
        }

        internal static PdfFont FromDefaultAppearance(string da)
        {
            if (string.IsNullOrEmpty(da))
                return null;
            var parts = da.Split(new[] { ' ', '\t', '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
            for (int i = 2; i < parts.Length; i++)
            {
                if (parts[i] == "Tf" && parts[i - 2].StartsWith("/") &&
                    float.TryParse(parts[i - 1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var size))
                    return new PdfFont(parts[i - 2].TrimStart('/'), size);
            }
            return null;
        }
    }
}
