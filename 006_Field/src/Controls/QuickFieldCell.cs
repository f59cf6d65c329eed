/*
 * A list cell built in code whose icon, title and more button bind to the cell's own bindable
 * properties rather than to the row item. Clicking the button forwards the row's binding context
 * to MoreClicked subscribers.
 */
using System;
using Common.Extensions;
using Field.ViewModels.Popups;
using Xamarin.Forms;

namespace Field.Controls
{
    /// <summary>
    /// A row of the quick-field list: icon, title and, for personal subjects, a more button that
    /// raises MoreClicked with the row's item.
    /// </summary>
    public class QuickFieldCell : ViewCell
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(QuickFieldCell));
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(ImageSource), typeof(QuickFieldCell));
        public static readonly BindableProperty TintColorProperty = BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(QuickFieldCell), Color.Default);
        /// <summary>
        /// Defaults to false, so the more button stays hidden unless a row sets it.
        /// </summary>
        public static readonly BindableProperty HasMoreButtonProperty = BindableProperty.Create(nameof(HasMoreButton), typeof(bool), typeof(QuickFieldCell), false);

        public event EventHandler<QuickFieldItem> MoreClicked;

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ImageSource Icon { get => (ImageSource)GetValue(IconProperty); set => SetValue(IconProperty, value); }
        public Color TintColor { get => (Color)GetValue(TintColorProperty); set => SetValue(TintColorProperty, value); }
        public bool HasMoreButton { get => (bool)GetValue(HasMoreButtonProperty); set => SetValue(HasMoreButtonProperty, value); }

        public QuickFieldCell()
        {
            var icon = new Image { WidthRequest = 24, HeightRequest = 24, VerticalOptions = LayoutOptions.Center };
            // Bindings take source: this, so the inner views read the cell's properties and not
            // names on the row's BindingContext.
            icon.SetBinding(Image.SourceProperty, new Binding(nameof(Icon), source: this));
            // The tint goes through the ImageExtensions attached property, with Color.Default as
            // the cell's default.
            icon.SetBinding(ImageExtensions.TintColorProperty, new Binding(nameof(TintColor), source: this));
            var title = new Label { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.FillAndExpand };
            title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
            var more = new Button { Text = "…", BackgroundColor = Color.Transparent, WidthRequest = 44 };
            more.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(HasMoreButton), source: this));
            // The as-cast passes null when the binding context is not a QuickFieldItem, so
            // handlers must allow a null item.
            more.Clicked += (sender, e) => MoreClicked?.Invoke(this, BindingContext as QuickFieldItem);
            // The title fills the spare width, pushing the button to the right end of the row.
            View = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(12, 8), Children = { icon, title, more } };
        }
    }
}
