/*
 * Xamarin.Forms effect, exported as RemoveUnderlineEffect, that hides the underline of a native
 * EditText by giving it a transparent background colour. Other control types are left as they are,
 * and any exception is only written to debug output.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Android.Widget;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Renderscripts;

[assembly: ExportEffect(typeof(Common.Droid.Effects.RemoveUnderlineEffectAndroid), "RemoveUnderlineEffect")]
namespace Common.Droid.Effects
{
    public class RemoveUnderlineEffectAndroid : PlatformEffect
    {
        protected override void OnAttached()
        {
            try
            {
                var androidTextBoxInput = Control as EditText;
                if (androidTextBoxInput == null)
                {
                    return;
                }
                androidTextBoxInput.SetBackgroundColor(Android.Graphics.Color.Transparent);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Nothing is undone on detach, so the background stays transparent.
        /// </summary>
        protected override void OnDetached()
        {
        }
    }
}
