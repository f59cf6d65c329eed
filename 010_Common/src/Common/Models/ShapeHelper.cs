using System;
using Xamarin.Forms;

namespace Common.Models
{
    public static class ShapeHelper
    {
        /// <summary>
        /// The angle of the line from p1 to p2 in degrees, counter-clockwise from the x axis with
        /// the y axis pointing down the screen (so a line going up is 90).
        /// </summary>
        public static double AngleOfLine(Point p1, Point p2)
        {
            return Math.Atan2(p1.Y - p2.Y, p2.X - p1.X) * 180.0 / Math.PI;
        }
    }
}
