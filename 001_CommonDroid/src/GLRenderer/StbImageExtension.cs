/*
 * Maps the colour layout of an image decoded by StbImageSharp to the OpenGL ES pixel format used
 * to upload its bytes.
 */
using OpenTK.Graphics.ES20;
using StbImageSharp;
using System;

namespace Common.Droid.GLRenderer
{
    internal static class StbImageExtension
    {
        internal static PixelFormat ToPixelFormat(this ColorComponents color)
        {
            switch (color)
            {
                // Default is treated the same as full RGBA.
                case ColorComponents.Default:
                case ColorComponents.RedGreenBlueAlpha:
                    return PixelFormat.Rgba;
                case ColorComponents.RedGreenBlue:
                    return PixelFormat.Rgb;
                case ColorComponents.Grey:
                    return PixelFormat.Luminance;
                case ColorComponents.GreyAlpha:
                    return PixelFormat.LuminanceAlpha;
                // Any unlisted component layout throws, which stops Create for that image.
                default:
                    throw new Exception("The color component color is not supported!");
            }
        }
    }
}
