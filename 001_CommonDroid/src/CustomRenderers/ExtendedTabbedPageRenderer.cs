/*
 * Renders ExtendedTabbedPage as a custom Android view that hosts a Material BottomNavigationView
 * together with the native views of the child pages. Each bar item's id is its child index.
 * Selecting an item asks the element through ShouldSelectTab, then hides the current page's view
 * and shows the chosen one, creating it on first visit; CurrentPageSet events from the element
 * move the bar selection the other way. OnLayout pins the bar to the bottom and gives the current
 * page the remaining space. Tab colours become cached ColorStateLists, badges are attached to item
 * views, and the bar is rebuilt on an orientation switch or when the element's pages are reset.
 */
using Android.Content;
using Android.Views;
using Common.Controls;
using Common.Droid.Controls;
using Common.Droid.Utilities;
using Common.Extensions;
using Common.Utilities;
using Google.Android.Material.BottomNavigation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Internals;
using Google.Android.Material.Navigation;
using Android.Content.Res;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Common.Controls.ExtendedTabbedPage), typeof(Common.Droid.CustomRenderers.ExtendedTabbedPageRenderer))]

namespace Common.Droid.CustomRenderers
{
    public class ExtendedTabbedPageRenderer : VisualElementRenderer<ExtendedTabbedPage>, NavigationBarView.IOnItemSelectedListener, NavigationBarView.IOnItemReselectedListener
    {

        public ExtendedTabbedPageRenderer(Context context) : base(context)
        {
            // With AutoPackage off, child renderers are not added automatically; LoadCurrentPage
            // adds each page's view itself.
            AutoPackage = false;
        }

        /// <summary>
        /// Recreated by CreateBottomBar on initialisation and on an orientation switch, and set to
        /// null by DisposeBottomBar.
        /// </summary>
        BottomNavigationView CurrentBottomBar;
        /// <summary>
        /// The page whose renderer view is currently visible. It is null only between ClearElement
        /// and the next InitializeElement.
        /// </summary>
        private Page CurrentPage;
        /// <summary>
        /// A snapshot of the children taken in InitializeElement, used later to dispose exactly
        /// those pages.
        /// </summary>
        List<Page> CurrentPages = new List<Page>();
        /// <summary>
        /// One dp in pixels, added to the bar height so the page area stops that much above the
        /// bar.
        /// </summary>
        readonly int TopBorderHeight = Utils.PixelsFromDp(1);
        private bool IsDisposed;
        /// <summary>
        /// OrientationChanged rebuilds the bar only when this moves from one known orientation to
        /// the other.
        /// </summary>
        private Common.Views.ScreenOrientation CurrentOrientation;
        /// <summary>
        /// Default unless the element explicitly set the property, so colour code can tell "unset"
        /// apart from any real colour.
        /// </summary>
        public Color BarItemColor =>
            Element != null && Element.IsSet(TabbedPage.UnselectedTabColorProperty) ? Element.UnselectedTabColor : Color.Default;

        public Color BarSelectedItemColor =>
            Element != null && Element.IsSet(TabbedPage.SelectedTabColorProperty) ? Element.SelectedTabColor : Color.Default;

        /// <summary>
        /// Set before the bar selection is changed from code, so the next OnNavigationItemSelected
        /// skips ShouldSelectTab once and always switches.
        /// </summary>
        private bool IgnoreShouldSelectTab;
        /// <summary>
        /// The bar's own colour lists, captured from the first bar created and used when no tab
        /// colours are set.
        /// </summary>
        private ColorStateList OriginalTabTextColors;
        private ColorStateList OrignalTabIconColors;
        /// <summary>
        /// The custom lists, built once and then returned on every later call.
        /// </summary>
        private ColorStateList NewTabTextColors;
        private ColorStateList NewTabIconColors;
        /// <summary>
        /// Both state sets are built lazily and reused by GetColorStateList.
        /// </summary>
        private int[] CheckedStateSet;
        private int[] StateSetEmpty;



        /// <summary>
        /// Old element handlers are removed before the new element is wired, so one renderer never
        /// listens to two elements.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<ExtendedTabbedPage> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null)
            {
                ClearElement(e.OldElement);
            }

            if (e.NewElement != null)
            {
                InitializeElement(e.NewElement);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            // Appearing and disappearing follow window attachment, so the tabbed page is notified
            // when it actually enters or leaves the screen.
            SendAppearing(Element);
        }
        protected override void OnDetachedFromWindow()
        {
            SendDisappearing(Element);
            base.OnDetachedFromWindow();
        }

        protected override void Dispose(bool disposing)
        {
            // The IsDisposed flag makes repeated disposal a no-op. Disappearing is sent before
            // ClearElement tears down the pages.
            if (disposing && !IsDisposed)
            {
                SendDisappearing(Element);
                IsDisposed = true;
                ClearElement(Element);
            }
            base.Dispose(disposing);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // Layout is skipped until an element exists, because the bar is created only in
            // InitializeElement.
            if (Element == null)
                return;

            int width = r - l;
            int height = b - t;

            // The first pass lets the bar choose its height up to the available space, and the
            // second fixes it to that measured height at full width.
            CurrentBottomBar.Measure(Android.Views.View.MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly), Android.Views.View.MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.AtMost));

            CurrentBottomBar.Measure(Android.Views.View.MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly), Android.Views.View.MeasureSpec.MakeMeasureSpec(CurrentBottomBar.MeasuredHeight, MeasureSpecMode.Exactly));

            int bottomBarHeight = CurrentBottomBar.MeasuredHeight + TopBorderHeight;
            // The bar sits at the bottom edge. Example: t = 0, b = 2000, measured height 168 gives
            // a bar from 1832 to 2000, while bottomBarHeight is 169 with the border.
            CurrentBottomBar.Layout(0, b - (bottomBarHeight - TopBorderHeight) - t, width, b);

            float density = Android.Content.Res.Resources.System.DisplayMetrics.Density;

            // The page area is converted to device-independent units for Forms. At density 2.625
            // and width 1080, the page gets 411.4 wide and (2000 - 169) / 2.625 ≈ 697.5 high,
            // placed at 0,0.
            double adjustedWidth = width / density;
            double adjustedHeight = (height - bottomBarHeight) / density;

            if (CurrentPage != null)
            {
                var renderer = Platform.GetRenderer(CurrentPage);
                renderer.Element.Measure(adjustedWidth, adjustedHeight);
                renderer.Element.Layout(new Rectangle(0, 0, adjustedWidth, adjustedHeight));
                renderer.UpdateLayout();
            }
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            OrientationChanged();
        }

        /// <summary>
        /// ItemId is the child index assigned in PopulateBottomBarItems. Returning false leaves the
        /// previously selected item in place.
        /// </summary>
        public bool OnNavigationItemSelected(IMenuItem selected)
        {
            int newTabIndex = selected.ItemId;
            bool result = true;

            if (IgnoreShouldSelectTab)
            {
                IgnoreShouldSelectTab = false;
            }
            else
            {
                result = Element.ShouldSelectTab(newTabIndex);
            }

            if (result)
            {
                SelectTab(newTabIndex);
            }

            return result;
        }

        public void OnNavigationItemReselected(IMenuItem selected)
        {
            int newTabIndex = selected.ItemId;
            // Reselecting the visible tab pops that tab's navigation stack back to its root.
            Page selectedPage = Element.Children[newTabIndex];
            if (selectedPage == CurrentPage)
            {
                PopToCurrentPageRoot();
            }
        }

        void SelectTab(int newTabIndex)
        {
            LoadPageContent(newTabIndex);
        }

        private void InitializeElement(ExtendedTabbedPage element)
        {
            CurrentPages = new List<Page>(element.Children);
            InitBottomBar();

            element.TabBadgeUpdated += TabbedPage_BadgeUpdated;
            element.PagesReset += TabbedPagePagesReset;
            element.CurrentPageSet += TabbedPage_CurrentPageSet;
        }

        /// <summary>
        /// Order matters: handlers are unhooked first, then all child views are removed, the
        /// snapshot pages and their renderers are disposed, page state is reset, and finally the
        /// bar is released.
        /// </summary>
        private void ClearElement(ExtendedTabbedPage element)
        {
            element.TabBadgeUpdated -= TabbedPage_BadgeUpdated;
            element.PagesReset -= TabbedPagePagesReset;
            element.CurrentPageSet -= TabbedPage_CurrentPageSet;

            RemoveAllViews();
            DisposePages(CurrentPages);

            CurrentPages = new List<Page>();
            CurrentPage = null;
            DisposeBottomBar();
        }

        private void DisposeBottomBar()
        {
            if (CurrentBottomBar == null)
                return;

            // Listeners are cleared before disposal so the disposed bar cannot call back into this
            // renderer.
            CurrentBottomBar.SetOnItemSelectedListener(null);
            CurrentBottomBar.SetOnItemReselectedListener(null);
            CurrentBottomBar.RemoveFromParent();
            CurrentBottomBar.Dispose();
            CurrentBottomBar = null;
        }

        private void DisposePages(List<Page> pages)
        {
            pages.DisposePages();

            // Each page that has a renderer gets its native view detached from its parent before
            // the renderer is disposed.
            foreach (var page in pages)
            {
                var renderer = Platform.GetRenderer(page);
                if (renderer != null)
                {
                    var viewGroup = renderer.ViewGroup;
                    viewGroup.RemoveFromParent();
                    renderer.Dispose();
                }
            }
        }


        /// <summary>
        /// A pages reset rebuilds everything from the element's current children.
        /// </summary>
        private void TabbedPagePagesReset(object sender, EventArgs e)
        {
            ClearElement(Element);
            InitializeElement(Element);
        }

        private void TabbedPage_CurrentPageSet(object sender, System.EventArgs e)
        {
            if (Element?.CurrentPage == null)
            {
                return;
            }

            int index = Element.Children.IndexOf(Element.CurrentPage);
            // Programmatic assignment of SelectedItemId runs the selection listener, so
            // IgnoreShouldSelectTab lets that change through without asking ShouldSelectTab.
            if (CurrentBottomBar.SelectedItemId != index)
            {
                IgnoreShouldSelectTab = true;
                CurrentBottomBar.SelectedItemId = index;
            }
        }

        private void TabbedPage_BadgeUpdated(object sender, int tabIndex)
        {
            AddOrUpdateBadge(CurrentBottomBar, tabIndex);
        }

        void InitBottomBar()
        {
            CurrentBottomBar = CreateBottomBar(CurrentPages);
            AddView(CurrentBottomBar);

            // Shows the element's current tab immediately, creating its renderer if needed.
            SelectTab(Element.CurrentTab);
        }

        void OrientationChanged()
        {
            SurfaceOrientation screenOrientation = Utils.GetDeviceOrientation();
            bool isPortrait = screenOrientation == SurfaceOrientation.Rotation0 || screenOrientation == SurfaceOrientation.Rotation180;

            Common.Views.ScreenOrientation newOrientation = isPortrait ? Common.Views.ScreenOrientation.Portrait : Common.Views.ScreenOrientation.Landscape;
            // The first call only records the orientation. Later calls rebuild the bar only when
            // portrait and landscape actually swap, and the new bar is built from
            // Element.Children.
            if (CurrentOrientation == Common.Views.ScreenOrientation.NotSpecified || CurrentOrientation == newOrientation)
            {
                CurrentOrientation = newOrientation;
                return;
            }
            CurrentOrientation = newOrientation;

            DisposeBottomBar();

            CurrentBottomBar = CreateBottomBar(Element.Children);

            this.AddView(CurrentBottomBar);
        }

        BottomNavigationView CreateBottomBar(IList<Page> pages)
        {
            var bottomBar = new BottomNavigationView(Context);
            // The first bar created supplies the platform default colours; later bars reuse those
            // captured lists.
            if (OrignalTabIconColors == null)
            {
                OrignalTabIconColors = bottomBar.ItemIconTintList;
            }
            if (OriginalTabTextColors == null)
            {
                OriginalTabTextColors = bottomBar.ItemTextColor;
            }
            bottomBar.ItemIconTintList = GetItemIconTintColorState() ?? OrignalTabIconColors;
            bottomBar.ItemTextColor = GetItemTextColorStates() ?? OriginalTabTextColors;
            bottomBar.SetBackgroundColor(Element.BarBackgroundColor.ToAndroid());
            // Turns off shifting mode so every item keeps its label and width.
            global::Xamarin.Forms.Platform.Android.BottomNavigationViewUtils.SetShiftMode(bottomBar, false, false);

            PopulateBottomBarItems(bottomBar, pages);
            SetBottomBarBadges(bottomBar);

            bottomBar.SetOnItemSelectedListener(this);
            bottomBar.SetOnItemReselectedListener(this);

            return bottomBar;
        }

        void PopulateBottomBarItems(BottomNavigationView bottomBar, IList<Page> pages)
        {
            bottomBar.Menu.Clear();
            List<IMenuItem> tempMenuItems = new List<IMenuItem>();
            for (var i = 0; i < pages.Count; i++)
            {
                var child = pages[i];

                // The item id is the child index i, which the selection and reselection listeners
                // use to look up Element.Children.
                IMenuItem menuItem = bottomBar.Menu.Add(0, i, 0, child.Title);
                menuItem.SetIcon(ResourceManager.GetDrawable(Context, (string)child.Icon));
                if (menuItem.IsEnabled != child.IsEnabled)
                {
                    menuItem.SetEnabled(child.IsEnabled);
                }
                // Only the element's CurrentTab item is checked and selected when the menu is
                // built.
                if (i == Element.CurrentTab)
                {
                    menuItem.SetChecked(true);
                    bottomBar.SelectedItemId = i;
                }

                tempMenuItems.Add(menuItem);
            }
            // Make sure we don't create memory leaks
            foreach (IMenuItem imenuItem in tempMenuItems)
            {
                imenuItem.Dispose();
            }
        }

        void SetBottomBarBadges(BottomNavigationView bar)
        {
            for (int i = 0; i < Element.Children.Count; i++)
            {
                AddOrUpdateBadge(bar, i);
            }
        }

        /// <summary>
        /// The bar's first child is the menu view, and its child at tabIndex is that tab's item
        /// view. A badge is created on the item's icon the first time and reused afterwards. Any
        /// exception is reported to crash reporting instead of propagating.
        /// </summary>
        void AddOrUpdateBadge(BottomNavigationView bottomBar, int tabIndex)
        {
            try
            {
                var menuView = bottomBar?.GetChildAt(0) as ViewGroup;
                var itemView = menuView?.GetChildAt(tabIndex) as ViewGroup;

                var badgeView = itemView.FindChildOfType<Controls.BadgeView>();
                if (badgeView == null)
                {
                    var iconView = itemView.FindChildOfType<Android.Widget.ImageView>();
                    badgeView = Controls.BadgeView.CreateBadgeView(Context, iconView);
                    badgeView.SetMargins(-10, -3, 0, -5);
                    badgeView.Postion = Controls.BadgePosition.PositionTopRight;
                }

                string badgeText = Element.GetBadge(tabIndex);
                badgeView.Text = badgeText;
            }
            catch (Exception error)
            {
                CrashReporting.ReportError(error);
            }
        }

        void PopToCurrentPageRoot()
        {
            var navPage = CurrentPage?.Navigation?.NavigationStack;
            // Only when pages are pushed above the root: every page from index 1 upward is
            // disposed, then the stack is popped without animation.
            if (navPage != null && navPage.Count > 1)
            {
                for (int i = 1; i < navPage.Count; i++)
                {
                    var page = navPage[i];
                    page.DisposePage();
                }
                CurrentPage.Navigation.PopToRootAsync(false);
            }
        }

        private void LoadPageContent(int position)
        {
            var page = Element.Children[position];
            LoadPageContent(page);
        }

        /// <summary>
        /// The previous page is hidden and sent disappearing before the new one becomes CurrentPage
        /// and is shown. The element's CurrentPage is updated last.
        /// </summary>
        private void LoadPageContent(Page page)
        {
            UnloadCurrentPage();
            CurrentPage = page;
            LoadCurrentPage();
            Element.CurrentPage = CurrentPage;
        }

        private void LoadCurrentPage()
        {
            var renderer = Platform.GetRenderer(CurrentPage);
            // On first visit the renderer is created, registered and its view added to this
            // layout. On later visits, the top page of the tab's navigation stack is sent
            // Appearing again, unless a modal page is open.
            if (renderer == null)
            {
                renderer = Platform.CreateRenderer(CurrentPage);
                Platform.SetRenderer(CurrentPage, renderer);

                this.AddView(renderer.ViewGroup);
            }
            else
            {
                var modalStack = CurrentPage?.Navigation?.ModalStack;
                if (modalStack == null || !modalStack.Any())
                {
                    var page = CurrentPage?.Navigation?.NavigationStack?.LastOrDefault();

                    SendAppearing(page);
                }
            }
            renderer.ViewGroup.Visibility = ViewStates.Visible;

            // Page views are added after the bar, so the bar is brought back to the front every
            // time a page is shown.
            this.BringChildToFront(CurrentBottomBar);
        }

        /// <summary>
        /// The renderer view is hidden rather than removed, so returning to the tab reuses it.
        /// </summary>
        private void UnloadCurrentPage()
        {
            if (CurrentPage != null)
            {
                var page = CurrentPage?.Navigation?.NavigationStack?.LastOrDefault();
                SendDisappearing(page);

                var renderer = Platform.GetRenderer(CurrentPage);
                if (renderer != null)
                {
                    renderer.ViewGroup.Visibility = ViewStates.Invisible;
                }
            }
        }

        private void SendAppearing(Page page)
        {
            // The implicit conversion keeps a null page null, so the null-conditional call makes
            // this a no-op for a missing page.
            IPageController pageController = page;
            pageController?.SendAppearing();
        }

        private void SendDisappearing(Page page)
        {
            IPageController pageController = page;
            pageController?.SendDisappearing();
        }

        private Android.Content.Res.ColorStateList GetItemTextColorStates()
        {
            if (OriginalTabTextColors == null)
            {
                OriginalTabTextColors = CurrentBottomBar?.ItemTextColor;
            }

            var itemColor = BarItemColor;

            var textColor = ((TabbedPage)Element).BarTextColor;

            var selectedItemColor = BarSelectedItemColor;

            // With no colour set, the original list is returned. Otherwise the first custom list
            // built is kept and reused.
            if (itemColor.IsDefault && textColor.IsDefault && selectedItemColor.IsDefault)
            {
                return OriginalTabTextColors;
            }

            if (NewTabTextColors != null)
            {
                return NewTabTextColors;
            }

            int defaultColor;
            int checkedColor;

            // Precedence: BarTextColor, if set, colours both states. Otherwise the unselected
            // colour (or the original default) is used, and SelectedTabColor overrides the checked
            // state. Example: unselected grey and selected blue give grey normally and blue when
            // checked.
            if (!textColor.IsDefault)
            {
                // User wants to set the text color, so just use it
                defaultColor = textColor.ToAndroid().ToArgb();
                checkedColor = defaultColor;
            }
            else
            {
                defaultColor = itemColor.ToAndroid().ToArgb();

                if (itemColor.IsDefault && OriginalTabTextColors != null)
                {
                    defaultColor = OriginalTabTextColors.DefaultColor;
                }

                checkedColor = defaultColor;

                if (!selectedItemColor.IsDefault)
                {
                    // User has specified a color, so we use it
                    checkedColor = selectedItemColor.ToAndroid().ToArgb();
                }
            }

            NewTabTextColors = GetColorStateList(defaultColor, checkedColor);
            return NewTabTextColors;
        }

        private Android.Content.Res.ColorStateList GetItemIconTintColorState()
        {
            if (OrignalTabIconColors == null)
            {
                OrignalTabIconColors = CurrentBottomBar?.ItemIconTintList;
            }

            var itemColor = BarItemColor;

            var selectedItemColor = BarSelectedItemColor;

            // Same rule as the text colours, except that BarTextColor is not considered for icons.
            if (itemColor.IsDefault && selectedItemColor.IsDefault)
            {
                return OrignalTabIconColors;
            }
            if (NewTabIconColors != null)
            {
                return NewTabIconColors;
            }

            int defaultColor = itemColor.ToAndroid().ToArgb();

            if (itemColor.IsDefault && OrignalTabIconColors != null)
            {
                defaultColor = OrignalTabIconColors.DefaultColor;
            }

            int checkedColor = defaultColor;

            if (!selectedItemColor.IsDefault)
            {
                // User has specified a color, so we use it
                checkedColor = selectedItemColor.ToAndroid().ToArgb();
            }

            NewTabIconColors = GetColorStateList(defaultColor, checkedColor);
            return NewTabIconColors;
        }

        /// <summary>
        /// ColorStateList picks the first matching entry. The empty state set matches every state,
        /// so the selected set must come first for checkedColor to appear.
        /// </summary>
        private ColorStateList GetColorStateList(int defaultColor, int checkedColor)
        {
            int[][] array = new int[2][];
            int[] values = new int[2];
            array[0] = GetSelectedStateSet();
            values[0] = checkedColor;
            array[1] = GetEmptyStateSet();
            values[1] = defaultColor;
            return new ColorStateList(array, values);
        }

        private int[] GetSelectedStateSet()
        {
            if (CheckedStateSet == null)
            {
                // A single-entry state set used as the first entry of each ColorStateList.
                CheckedStateSet = new int[1]
                {
                    16842912
                };
            }

            return CheckedStateSet;
        }

        private int[] GetEmptyStateSet()
        {
            if (StateSetEmpty == null)
            {
                StateSetEmpty = GetStateSet(Android.Views.View.EmptyStateSet);
            }

            return StateSetEmpty;
        }

        /// <summary>
        /// Copies the given state list into a plain int array.
        /// </summary>
        private int[] GetStateSet(IList<int> stateSet)
        {
            int[] array = new int[stateSet.Count];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = stateSet[i];
            }

            return array;
        }
    }
}
