/*
 * Shows a FormView model as a vertical scrolling list on Android: an optional header Container,
 * then one FormSection_Android per visible section that has a visible entry, then an optional
 * footer. Each ItemsUpdated event tears down every row, letting sections release their entries'
 * handlers, and rebuilds from FormView.Items. While the view is Gone or Invisible, updates are
 * ignored, and the rebuild comes when it turns Visible again. HasFab and HasMargin changes adjust
 * padding and section margins in place, and a scroll request maps section and entry indexes to a
 * view and scrolls to its top. Container hosts a Xamarin.Forms renderer inside native layout, and
 * MeasureSpecFactory packs and unpacks Android measure specs.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Widget;
using Android.Views;
using Xamarin.Forms.Platform.Android;
using Common.Controls.Form;
using Xamarin.Forms;
using System.ComponentModel;
using View = Android.Views.View;
using ScrollView = Android.Widget.ScrollView;

namespace Common.Droid.Controls.FormEntries
{
    public class FormView_Android : ScrollView
    {
        /// <summary>
        /// The ScrollView's single child; holds the header, the sections and the footer, in that
        /// order.
        /// </summary>
        LinearLayout TableViewContainer;
        FormView FormView;
        Container Header;
        Container Footer;
        /// <summary>
        /// Set by OnVisibilityChanged: false while Gone or Invisible, so ItemsUpdated events are
        /// dropped until the view shows again.
        /// </summary>
        bool ListenToUpdates = true;

        public FormView_Android(Context context, FormView formView, Container header, Container footer) : base (context)
        {
            FormView = formView;
            Header = header;
            Footer = footer;
            init();
            // The first build runs before the events are subscribed, so the view starts filled
            // without waiting for a change.
            ItemsUpdated();

            FormView.ItemsUpdated += FormView_ItemsUpdated;
            FormView.PropertyChanged += FormView_PropertyChanged;
            FormView.ScrollToRequested += FormView_ScrollToRequested;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                OnDispose();
            }
        }

        void init()
        {
            SetBackgroundColor(Common.Utilities.CalbedexColors.GrayLightest.ToAndroid());
            LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            TableViewContainer = new LinearLayout(Context);
            TableViewContainer.Orientation = Orientation.Vertical;
            TableViewContainer.LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

            // Must come after TableViewContainer is created, because UpdateHasFab sets that
            // container's padding.
            UpdateHasFab();

            AddView(TableViewContainer);
        }

        protected override void OnVisibilityChanged(View changedView, [GeneratedEnum] ViewStates visibility)
        {
            base.OnVisibilityChanged(changedView, visibility);

            // Becoming Visible always triggers a full rebuild, so any model change dropped while
            // hidden still appears.
            switch (visibility)
            {
                case ViewStates.Visible:
                    ListenToUpdates = true;
                    ItemsUpdated();
                    break;
                case ViewStates.Gone:
                    ListenToUpdates = false;
                    break;
                case ViewStates.Invisible:
                    ListenToUpdates = false;
                    break;
            }
        }

        private void FormView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(FormView.HasFab))
            {
                UpdateHasFab();
            }
            if (e.PropertyName == nameof(FormView.HasMargin))
            {
                UpdateHasMargin();
            }
        }

        /// <summary>
        /// Indexes that match no displayed entry give null, and no scroll takes place.
        /// </summary>
        private void FormView_ScrollToRequested(object sender, FormView.ScrollToEvent e)
        {
            var view = FindEntryViewByIndex(e.SectionIndex, e.EntryIndex);
            if (view != null)
            {
                // GetDrawingRect gives the entry's bounds in its own coordinates; after the offset
                // call they are in this ScrollView's content coordinates, so Top is the scroll
                // offset that puts the entry's top at the top of the viewport.
                var bounds = new Android.Graphics.Rect();
                view.GetDrawingRect(bounds);

                // https://stackoverflow.com/a/6490391
                OffsetDescendantRectToMyCoords(view, bounds); // the correct method
                int top = bounds.Top; // this is it

                if (e.Animated)
                {
                    SmoothScrollTo(0, top);
                }
                else
                {
                    ScrollTo(0, top);
                }
            }
        }

        /// <summary>
        /// Margins are changed on the existing section views without a rebuild.
        /// </summary>
        private void UpdateHasMargin()
        {
            for (int i = 0; i < TableViewContainer.ChildCount; i++)
            {
                // The header and footer Containers are also children, so only sections are
                // updated.
                if (TableViewContainer.GetChildAt(i) is FormSection_Android child)
                    child.UpdateMargin(FormView.HasMargin);
            }
        }

        private void UpdateHasFab()
        {
            // Adds 80 dp of bottom padding inside the container when HasFab is true and removes it
            // when false.
            TableViewContainer.SetPadding(0, 0, 0, FormView.HasFab ? Utilities.Utils.PixelsFromDp(80) : 0);
        }

        /// <summary>
        /// Public so it can be attached as a handler; it does nothing while the view is hidden.
        /// </summary>
        public void FormView_ItemsUpdated(object sender, EventArgs e)
        {
            if (ListenToUpdates)
            {
                ItemsUpdated();
            }
        }

        /// <summary>
        /// Returns early once FormView is null, so a second call does nothing. The catch swallows
        /// any exception thrown during unsubscribing or clearing.
        /// </summary>
        public void OnDispose()
        {
            try
            {
                if (FormView == null)
                {
                    return;
                }
                FormView.ItemsUpdated -= FormView_ItemsUpdated;
                FormView.PropertyChanged -= FormView_PropertyChanged;
                FormView.ScrollToRequested -= FormView_ScrollToRequested;
                ClearExistingViews();
                // Once this is null, a later ItemsUpdated only clears the container and builds
                // nothing.
                FormView = null;
            }
            catch
            {
                // Error means we already disposed
            }
        }

        private void ItemsUpdated()
        {
            // Clearing runs before the null check, so even a disposed view is emptied.
            ClearExistingViews();
            if (FormView == null)
                return;

            SetHeaderView();
            AddSections();
            SetFooterView();
        }

        /// <summary>
        /// Sections are disposed before RemoveAllViews so their entries detach from the models
        /// while still reachable; the header and footer are only removed, not disposed. GC.Collect
        /// forces a collection on every rebuild.
        /// </summary>
        void ClearExistingViews()
        {
            for (int i = 0; i < TableViewContainer.ChildCount; i++)
            {
                var child = TableViewContainer.GetChildAt(i);
                if (child is IFormViewSection section)
                {
                    section.DisposeFormSectionView();
                }
            }

            TableViewContainer.RemoveAllViews();
            GC.Collect();
        }

        void AddSections()
        {
            // Only the first section actually added gets isFirstSection true. Example: if section
            // A is hidden and B is shown, B gets the larger top margin.
            var first = true;
            foreach (var section in FormView.Items)
            {
                if (section.Visible)
                {
                    // A section whose entries are all hidden is skipped, so no empty card appears.
                    if (section.Children.Any(x => x.Visible))
                    {
                        var view = new FormSection_Android(Context, section, first, FormView.HasMargin);
                        first = false;
                        TableViewContainer.AddView(view);

                        // Every entry is passed on; AddChild itself drops hidden entries.
                        foreach (var entry in section.Children)
                            view.AddChild(entry);
                    }
                }
            }
        }

        public void SetFooterView()
        {
            if (Footer != null)
            {
                TableViewContainer.AddView(Footer);
            }
        }

        public void SetHeaderView()
        {
            if (Header != null)
            {
                TableViewContainer.AddView(Header);
            }
        }

        /// <summary>
        /// sectionIndex counts displayed children after the header, not positions in
        /// FormView.Items, because skipped sections have no view. Example: with children [Header,
        /// S0, S1, Footer], sectionIndex 1 maps to child 2. entryIndex counts entry views only,
        /// dividers excluded; an index out of range gives null.
        /// </summary>
        private View FindEntryViewByIndex(int sectionIndex, int entryIndex)
        {
            var hasHeader = Header != null;
            var childsCount = TableViewContainer.ChildCount;
            for (int i = 0; i < childsCount; i++)
            {
                var isHeaderView = (i == 0 && hasHeader);

                if (!isHeaderView)
                {
                    var modifiedIndex = hasHeader ? i - 1 : i;
                    if (modifiedIndex == sectionIndex)
                    {
                        var child = (FormSection_Android)TableViewContainer.GetChildAt(i);
                        var entryViews = child.GetEntryViews();
                        for (int j = 0; j < entryViews.Count; j++)
                        {
                            if (j == entryIndex)
                            {
                                return entryViews[j] as View;
                            }
                        }
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// A ViewGroup holding a single Xamarin.Forms renderer's native view, used here for the form's
    /// header and footer.
    /// </summary>
    public class Container : ViewGroup
    {
        public Container(Context context) : base(context) { }

        Xamarin.Forms.Platform.Android.IVisualElementRenderer _child;

        /// <summary>
        /// Setting a new renderer removes the previous one's view first; null leaves the container
        /// empty.
        /// </summary>
        public IVisualElementRenderer Child
        {
            set
            {
                if (_child != null)
                {
                    RemoveView(_child.View);
                }

                _child = value;

                if (value != null)
                {
                    AddView(value.View);
                }
            }
        }

        /// <summary>
        /// Positioning is left to the renderer, using the bounding region that OnMeasure assigned
        /// to the element.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            if (_child == null)
            {
                return;
            }

            _child.UpdateLayout();
        }

        /// <summary>
        /// Converts the offered width from pixels to Forms units, asks the element for its height
        /// with unbounded height, and lays it into that rectangle. Example: 1080 px at density 3 is
        /// 360 units; if the element asks for 50 units, heightSpec carries 150 px.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            if (_child == null)
            {
                SetMeasuredDimension(0, 0);
                return;
            }

            var element = _child.Element;
            var context = Context;

            var width = (int)context.FromPixels(MeasureSpecFactory.GetSize(widthMeasureSpec));
            var request = _child.Element.Measure(width, double.PositiveInfinity, MeasureFlags.IncludeMargins);
            Rectangle r = new Rectangle(0, 0, width, request.Request.Height);
            Xamarin.Forms.Layout.LayoutChildIntoBoundingRegion(_child.Element, r);

            var widthSpec = MeasureSpecFactory.MakeMeasureSpec((int)context.ToPixels(width), MeasureSpecMode.Exactly);
            var heightSpec = MeasureSpecFactory.MakeMeasureSpec((int)context.ToPixels(request.Request.Height), MeasureSpecMode.Exactly);

            // The renderer's view is measured with the incoming specs unchanged, not the computed
            // ones.
            _child.ViewGroup.Measure(widthMeasureSpec, heightMeasureSpec);

            SetMeasuredDimension(widthSpec, heightSpec);
        }
    }

    public static class MeasureSpecFactory
    {

        /// <summary>
        /// Clears the top two mode bits and keeps the low 30 size bits. Example: EXACTLY
        /// (0x40000000) with size 1080 gives 1080.
        /// </summary>
        public static int GetSize(int measureSpec)
        {
            return measureSpec & (~ (0b11 << 30));
        }

        /// <summary>
        /// Adding the mode acts like a bitwise OR as long as the size fits in the low 30 bits.
        /// Example: 1080 with Exactly gives 0x40000438.
        /// </summary>
        public static int MakeMeasureSpec(int size, MeasureSpecMode mode)
        {
            return size + (int)mode;         // http://developer.android.com/reference/android/view/View.MeasureSpec.html
        }
    }
}
