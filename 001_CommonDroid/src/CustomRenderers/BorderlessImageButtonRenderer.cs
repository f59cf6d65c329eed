/*
 * Renders the shared BorderlessImageButton as a native RelativeLayout inflated from one of two
 * layouts, with or without an icon. The renderer builds the native view when none exists. On
 * attach and on every property change it pushes the element's text, text colour, label visibility
 * and image into that view through Update. Native clicks run the element's Command. Detach removes
 * the click handler; it runs before each new attachment and on disposal, so the handler is not
 * stacked.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Widget;
using Common.Controls;
using Common.Droid.Utilities;
using Common.Utilities;
using Xamarin.Forms.Platform.Android;
using ColorExtensions = Xamarin.Forms.Platform.Android.ColorExtensions;
using View = Android.Views.View;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Common.Controls.BorderlessImageButton), typeof(Common.Droid.CustomRenderers.BorderlessImageButtonRenderer))]

namespace Common.Droid.CustomRenderers
{
    public class BorderlessImageButtonRenderer : ViewRenderer<BorderlessImageButton, BorderlessImageButton_Android>
    {
        bool IsDisposed = false;
        BorderlessImageButton_Android? CurrentControl;
        BorderlessImageButton? CurrentElement;

        public BorderlessImageButtonRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<BorderlessImageButton> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null)
            {
                Detach();
            }

            if (e.NewElement != null)
            {
                // Detaching before subscribing again leaves one Click handler on CurrentControl
                // when a new element reuses it.
                Detach();

                CurrentElement = e.NewElement;

                if (Control == null)
                {
                    CurrentControl = new BorderlessImageButton_Android(Context, e.NewElement);
                    SetNativeControl(CurrentControl);
                }

                CurrentControl.Update(e.NewElement);
                CurrentControl.Click += Control_Clicked;
            }
        }

        private void Control_Clicked(object? sender, EventArgs e)
        {
            // The command runs with a null parameter, and a button without a command ignores the
            // click.
            Element.Command?.Execute(null);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Update runs for every property change, not only the ones it reads, and before the
            // base handling.
            Control.Update(Element);
            base.OnElementPropertyChanged(sender, e);
        }

        protected override void Dispose(bool disposing)
        {
            // The flag turns repeated Dispose calls into no-ops.
            if (IsDisposed)
                return;

            IsDisposed = true;

            if (disposing)
            {
                Detach();
            }

            base.Dispose(disposing);
        }

        private void Detach()
        {
            if (CurrentControl != null)
                CurrentControl.Click -= Control_Clicked;
        }
    }

    public class BorderlessImageButton_Android : RelativeLayout
    {
        ImageView? ivIcon;
        TextView? tvLabel;

        public BorderlessImageButton_Android(Context context, BorderlessImageButton button) : base(context)
        {
            // The layout is chosen once, from whether the button has an image at construction;
            // with no image the text-only layout is inflated.
            Inflate(Context, button.Image == null ? Resource.Layout.borderless_text_button :  Resource.Layout.borderless_image_button, this);
            ivIcon = FindViewById<ImageView>(Resource.Id.ivIcon);
            tvLabel = FindViewById<TextView>(Resource.Id.tvLabel);
            Clickable = true;
        }

        public void Update(BorderlessImageButton button)
        {
            if(tvLabel != null)
            {
                tvLabel.Text = button.Text;
                tvLabel.SetTextColor(Utils.XamarinColorToAndroidColor(button.TextColor));           
                // Empty or whitespace-only text collapses the label with Gone, so it takes no
                // space in the layout.
                tvLabel.Visibility = string.IsNullOrWhiteSpace(button.Text) ? Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible;
            }

            // When no view with the ivIcon id was found, the null-conditional call skips the icon.
            ivIcon?.SetImageResource(Utils.GetResourceIdFromImageSource(button.Image));
        }
    }
}
