// Stands in for FFImageLoading.Transformations' RoundedTransformation: crops the image to the given aspect
// ratio (0 keeps it), makes the corners outside the radius transparent and draws a border of the given
// width and colour along the rounded outline.
using System;
using System.Globalization;
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class RoundedTransformation : TransformationBase
    {
        public RoundedTransformation() : this(30)
        {
        }

        public RoundedTransformation(double radius) : this(radius, 1d, 1d)
        {
        }

        public RoundedTransformation(double radius, double cropWidthRatio, double cropHeightRatio) : this(radius, cropWidthRatio, cropHeightRatio, 0d, null)
        {
        }

        public RoundedTransformation(double radius, double cropWidthRatio, double cropHeightRatio, double borderSize, string borderHexColor)
        {
            Radius = radius;
            CropWidthRatio = cropWidthRatio;
            CropHeightRatio = cropHeightRatio;
            BorderSize = borderSize;
            BorderHexColor = borderHexColor;
        }

        public double Radius { get; set; }
        public double CropWidthRatio { get; set; }
        public double CropHeightRatio { get; set; }
        public double BorderSize { get; set; }
        public string BorderHexColor { get; set; }

        public override string Key => string.Format(CultureInfo.InvariantCulture, "RoundedTransformation,radius={0},cropWidthRatio={1},cropHeightRatio={2},borderSize={3},borderHexColor={4}",
            Radius, CropWidthRatio, CropHeightRatio, BorderSize, BorderHexColor);

        /// <summary>
        /// This stub edits RGBA bytes pixel by pixel, and each corner pixel is either left alone or
        /// made fully transparent, so the curve has hard, stepped edges. FFImageLoading draws the
        /// rounded shape on the platform's own bitmap canvas, which smooths those edges.
        /// </summary>
        protected override BitmapData Transform(BitmapData bitmap)
        {
            var cropped = Crop(bitmap);
            int w = cropped.Width, h = cropped.Height;
            var rgba = (byte[])cropped.Rgba.Clone();
            var r = Math.Min(Radius, Math.Min(w, h) / 2.0);
            var border = ParseColor(BorderHexColor);

            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    // Distance from the pixel center to the inside of the rounded rectangle's outline.
                    double px = x + 0.5, py = y + 0.5;
                    double cx = Math.Min(Math.Max(px, r), w - r);
                    double cy = Math.Min(Math.Max(py, r), h - r);
                    double outside = Math.Sqrt((px - cx) * (px - cx) + (py - cy) * (py - cy)) - r;
                    double distanceToEdge = r > 0 && outside > -r ? -outside : Math.Min(Math.Min(px, w - px), Math.Min(py, h - py));
                    int i = (y * w + x) * 4;
                    if (outside > 0)
                    {
                        rgba[i + 3] = 0;
                    }
                    else if (BorderSize > 0 && border.HasValue && distanceToEdge < BorderSize)
                    {
                        rgba[i] = border.Value.R;
                        rgba[i + 1] = border.Value.G;
                        rgba[i + 2] = border.Value.B;
                        rgba[i + 3] = border.Value.A;
                    }
                }
            }
            return new BitmapData(w, h, rgba);
        }

        private BitmapData Crop(BitmapData bitmap)
        {
            if (CropWidthRatio <= 0 || CropHeightRatio <= 0)
                return bitmap;
            double desired = CropWidthRatio / CropHeightRatio;
            double current = (double)bitmap.Width / bitmap.Height;
            int w = bitmap.Width, h = bitmap.Height;
            if (current > desired)
                w = Math.Max(1, (int)Math.Round(h * desired));
            else if (current < desired)
                h = Math.Max(1, (int)Math.Round(w / desired));
            if (w == bitmap.Width && h == bitmap.Height)
                return bitmap;
            int left = (bitmap.Width - w) / 2, top = (bitmap.Height - h) / 2;
            var rgba = new byte[w * h * 4];
            for (int y = 0; y < h; y++)
                Buffer.BlockCopy(bitmap.Rgba, ((top + y) * bitmap.Width + left) * 4, rgba, y * w * 4, w * 4);
            return new BitmapData(w, h, rgba);
        }

        private static (byte R, byte G, byte B, byte A)? ParseColor(string hex)
        {
            if (string.IsNullOrWhiteSpace(hex))
                return null;
            var s = hex.TrimStart('#');
            if (s.Length == 3)
                s = string.Concat(s[0], s[0], s[1], s[1], s[2], s[2]);
            if (s.Length == 6)
                s = "FF" + s;
            if (s.Length != 8 || !uint.TryParse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var argb))
                return null;
            return ((byte)(argb >> 16), (byte)(argb >> 8), (byte)argb, (byte)(argb >> 24));
        }
    }
}
