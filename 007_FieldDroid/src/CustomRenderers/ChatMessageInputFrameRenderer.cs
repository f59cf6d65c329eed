/*
 * Gives ChatMessageInputFrame its shadow through the native CardView elevation. When a new element
 * is attached and the native control is a CardView, the elevation is set to 50 if the element
 * reports HasShadow and to 0 otherwise.
 */
using Android.Content;
using Field.Controls;
using Xamarin.Forms.Platform.Android.AppCompat;
using PlatformFrame = AndroidX.CardView.Widget.CardView;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Content.Res;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AndroidX.Core.View;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Field.Controls.ChatMessageInputFrame), typeof(Field.Droid.CustomRenderers.ChatMessageInputFrameRenderer))]

namespace Field.Droid.CustomRenderers
{
    public class ChatMessageInputFrameRenderer : Xamarin.Forms.Platform.Android.AppCompat.FrameRenderer
    {
        public ChatMessageInputFrameRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                if (Control is PlatformFrame frameLayout)
                {
                    // If the cast fails, element is null, and that also gives zero elevation.
                    var element = Element as ChatMessageInputFrame;
                    ViewCompat.SetElevation(frameLayout, element is not null && element.HasShadow ? 50 : 0);
                }
            }
        }
    }
}
