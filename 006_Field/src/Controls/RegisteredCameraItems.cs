/*
 * A camera row built in code: two stacked labels bind to the view's Title and CameraModel
 * properties, a button at the end raises EditItemSelected, and a tap anywhere on the view raises
 * ItemSelected. Both events carry empty arguments, so handlers take the camera from the sender's
 * binding context.
 */
using System;
using Common.Models;
using Common.Utilities;
using Xamarin.Forms;

namespace Field.Controls
{
    /// <summary>
    /// One registered camera in the camera list: its network name and model. A tap on the row raises
    /// ItemSelected, the settings button EditItemSelected; the row's binding context is the camera.
    /// </summary>
    public class RegisteredCameraItems : ContentView
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(RegisteredCameraItems));
        /// <summary>
        /// Until set, CameraModel holds Camera360.MissingModel rather than a null or default value.
        /// </summary>
        public static readonly BindableProperty CameraModelProperty = BindableProperty.Create(nameof(CameraModel), typeof(Camera360), typeof(RegisteredCameraItems), Camera360.MissingModel);

        public event EventHandler ItemSelected;
        public event EventHandler EditItemSelected;

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public Camera360 CameraModel { get => (Camera360)GetValue(CameraModelProperty); set => SetValue(CameraModelProperty, value); }

        public RegisteredCameraItems()
        {
            var title = new Label { TextColor = CalbedexColors.Gray };
            title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
            var model = new Label { FontSize = 12, TextColor = CalbedexColors.GrayLight };
            // The model label's text comes straight from the Camera360 value through the binding,
            // with no converter.
            model.SetBinding(Label.TextProperty, new Binding(nameof(CameraModel), source: this));
            var edit = new Button { Text = "…", BackgroundColor = Color.Transparent, WidthRequest = 44, HorizontalOptions = LayoutOptions.End };
            edit.Clicked += (sender, e) => EditItemSelected?.Invoke(this, EventArgs.Empty);
            var texts = new StackLayout { Spacing = 0, HorizontalOptions = LayoutOptions.FillAndExpand, Children = { title, model } };
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(15, 10), Children = { texts, edit } };
            // The tap goes through a Command on the view's own gesture recognizers, so the whole
            // ContentView responds, not just the labels.
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => ItemSelected?.Invoke(this, EventArgs.Empty)) });
        }
    }
}
