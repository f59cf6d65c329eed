/*
 * Android side of the shared Common.TextShadowEffect, registered under the "Common" resolution
 * group. When attached to a TextView it reads the radius, the X and Y offsets and the colour from
 * that effect on the element and applies them as the view's shadow layer. Other controls and
 * elements without the effect are skipped, and failures only reach debug output.
 */
using System;
using System.Linq;
using Android.Widget;
using Android.Views;
using System.Diagnostics;
using Android.Graphics;


using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Common.Droid.Effects;
using Common;

[assembly: ResolutionGroupName("Common")]
[assembly: ExportEffect(typeof(Common.Droid.Effects.TextShadowEffect), "TextShadowEffect")]
namespace Common.Droid.Effects
{
    class TextShadowEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            try
            {
                var label = (this.Control as TextView);
                if (label != null)
                {
                    // If several such effects are attached, only the first one is used.
                    var shadow = (Common.TextShadowEffect)Element.Effects.FirstOrDefault(e => e is Common.TextShadowEffect);
                    if (shadow != null)
                    {
                        float radius = shadow.Radius;
                        float distanceX = shadow.DistanceX;
                        float distanceY = shadow.DistanceY;
                        Android.Graphics.Color color = shadow.Color.ToAndroid();

                        label.SetShadowLayer(radius, distanceX, distanceY, color);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Debug.WriteLine("Cannot Set Property on Attached control={0}", ex);
            }
        }

        protected override void OnDetached()
        {
        }
    }
}
