/*
 * Builds a square-ish map tile with a thumbnail over a name strip, wrapped in a frame whose border
 * shows selection and a grid that reports taps. Every size is derived from the side length passed
 * in: the image area is that length minus two paddings, at a 5:8 height-to-width ratio. If the
 * thumbnail fails to load, the image is switched once to a placeholder with the same sizing used
 * when the placeholder was requested directly.
 */
using System;
using System.Windows.Input;
using Common.Extensions;
using Common.Utilities;
using Xamarin.Forms;
using CachedImage = Common.Controls.CachedImage;
using Grid = MR.Gestures.Grid;

namespace Field.Controls
{
    public class MapTypeViewItem : ContentView
    {
        public const double InBetweenPadding = 10;
        public const string CustomMapPlaceHolder = "CustomMapPlaceholder.png";
        public const int CustomMapPlaceHolderMargin = 25;

        /// <summary>
        /// Set by the owner after construction; a tap executes it with the tile's MapTypeItem, and
        /// nothing happens while it is null.
        /// </summary>
        public ICommand ItemTappedCommand;
        /// <summary>
        /// The outer frame, kept so that SetSelected can change its border colour.
        /// </summary>
        private Frame Frame;
        public readonly MapTypeItem Item;
        private double SideLength;

        public MapTypeViewItem(MapTypeItem item, double sideLength, string disposeTag)
        {
            Item = item;
            SideLength = sideLength;
            Content = CreateView(item, sideLength, disposeTag);
        }

        private View CreateView(MapTypeItem item, double sideLength, string disposeTag)
        {
            // Only the placeholder file name is treated as the placeholder case; it is shown
            // letterboxed with a vertical margin.
            bool isCustomMapImage = item.ThumbnailURL == CustomMapPlaceHolder;
            int customMargin = isCustomMapImage ? CustomMapPlaceHolderMargin : 0;
            double mapWidth = sideLength - InBetweenPadding * 2;
            // For a side length of 160 this gives mapWidth 140 and mapHeight 87.5, and the
            // placeholder then gets an image height of 87.5 - 50 = 37.5 with 25 above and below.
            double mapHeight =  mapWidth * (5d / 8d);
            int cornerRadius = 10;

            // Adds 25, the same as the label's height, plus the outer frame margin on both sides;
            // with side 160 the total is 87.5 + 25 + 20 = 132.5.
            double totalHeight = mapHeight + CustomMapPlaceHolderMargin + InBetweenPadding * 2;
            
            CachedImage mapImage = new CachedImage()
            {
                Aspect = isCustomMapImage ? Aspect.AspectFit : Aspect.AspectFill,
                SourceUrl = item.ThumbnailURL,
                DownsampleToViewSize = true,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center,
                BackgroundColor = CalbedexColors.GrayLighter,
                DisposeTag = disposeTag,
                WidthRequest = mapWidth,
                HeightRequest = mapHeight - customMargin * 2,
                Margin = new Thickness(0, customMargin)
            };
            // Both handlers unsubscribe from both events, so whichever event fires first ends the
            // watching and the fallback can run at most once.
            mapImage.LoadingImageFailed += Image_LoadingImageFailed;
            mapImage.LoadingImageCompleted += Image_LoadingImageCompleted;

            Label label = new Label()
            {
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = CalbedexColors.GrayLightest,
                Padding = new Thickness(InBetweenPadding, 0, 0, 0),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 12,
                HeightRequest = 25,
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = item.Name
            };

            StackLayout stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 0, 
                IsClippedToBounds = true,
                Children = {mapImage, label}
            };

            Frame innerFrame = new Frame()
            {
                Content = stackLayout,
                Padding = 0,
                HasShadow = false,
                IsClippedToBounds = true,
                CornerRadius = cornerRadius,
                BackgroundColor = CalbedexColors.GrayLighter,
                HeightRequest =  mapHeight + 25
            };

            // The one-unit padding leaves space between this frame's border, which SetSelected
            // colours, and the rounded inner frame.
            Frame = new Frame() {Content = innerFrame, Margin = InBetweenPadding, Padding = 1, HasShadow = false, IsClippedToBounds = true, CornerRadius = cornerRadius};

            var grid = new Grid()
            {
                WidthRequest = sideLength,
                HeightRequest = totalHeight
            };
            grid.AddChild(Frame);
          
            // The gesture sits on the grid that wraps everything, so a tap anywhere on the tile
            // counts.
            grid.AddClickGesture(s =>
            {
                OnItemTapped(item);
            });
            
            return grid;
        }

        private void Image_LoadingImageCompleted(object sender, EventArgs e)
        {
            CachedImage cachedImage = (CachedImage)sender;
            cachedImage.LoadingImageFailed -= Image_LoadingImageFailed;
            cachedImage.LoadingImageCompleted -= Image_LoadingImageCompleted;
        }

        private void Image_LoadingImageFailed(object sender, EventArgs e)
        {
            CachedImage cachedImage = (CachedImage)sender;
            
            // Recomputes the same sizes as CreateView from the stored side length, because the
            // local values there are not kept.
            double mapWidth = SideLength - InBetweenPadding * 2;
            double mapHeight =  mapWidth * (5d / 8d);
            
            //Load Place Holder On Failure
            cachedImage.SourceUrl = CustomMapPlaceHolder;
            cachedImage.HeightRequest = mapHeight - CustomMapPlaceHolderMargin * 2;
            cachedImage.Margin = new Thickness(0, CustomMapPlaceHolderMargin);
            cachedImage.Aspect = Aspect.AspectFit;

            // Unsubscribing here stops a placeholder load failure from running this handler again.
            cachedImage.LoadingImageFailed -= Image_LoadingImageFailed;
            cachedImage.LoadingImageCompleted -= Image_LoadingImageCompleted;
        }

        public void SetSelected(bool selected)
        {
            // Unselected tiles use a white border rather than none, so the frame's outline stays
            // drawn.
            Frame.BorderColor = selected ? CalbedexColors.BlueDark : CalbedexColors.White;
        }

        private void OnItemTapped(MapTypeItem item)
        {
            ItemTappedCommand?.Execute(item);
        }
    }
}
