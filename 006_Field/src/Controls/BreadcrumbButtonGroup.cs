/*
 * Lays out one button per breadcrumb across the width of a single-row grid and shades the buttons
 * up to SelectedIndex as selected. The buttons are rebuilt when the collection created in the
 * constructor changes, or when Width or Height changes. A change to SelectedIndex only restyles
 * the existing buttons. Tapping a button runs BreadcrumbSelectedCommand with that button's
 * position.
 */
using Common.HelperFunctions;
using Common.Utilities;
using Rg.Plugins.Popup.Extensions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Controls
{
    public class BreadcrumbButtonGroup : Grid
    {

       

        public static readonly BindableProperty BreadcrumbsProperty = BindableProperty.Create(nameof(Breadcrumbs), typeof(ObservableCollection<Breadcrumb>), typeof(BreadcrumbButtonGroup), default(ObservableCollection<Breadcrumb>));

        public ObservableCollection<Breadcrumb> Breadcrumbs
        {
            get => (ObservableCollection<Breadcrumb>)GetValue(BreadcrumbsProperty);
            set
            {
                SetValue(BreadcrumbsProperty, value);
            }
        }

        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(BreadcrumbButtonGroup), 0);

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set
            {
                SetValue(SelectedIndexProperty, value);
            }
        }

        public static readonly BindableProperty BreadcrumbSelectedCommandProperty = BindableProperty.Create(nameof(BreadcrumbSelectedCommand), typeof(ICommand), typeof(BreadcrumbButtonGroup), default(ICommand));

        public ICommand BreadcrumbSelectedCommand
        {
            get => (ICommand)GetValue(BreadcrumbSelectedCommandProperty);
            set
            {
                SetValue(BreadcrumbSelectedCommandProperty, value);
            }
        }
        /// <summary>
        /// Holds the buttons from the last rebuild in order, so selection styling can reach them by
        /// position without searching Children.
        /// </summary>
        private readonly List<BreadcrumbButton> breadcrumbButtons = new List<BreadcrumbButton>();
        public BreadcrumbButtonGroup()
        {
            RowDefinitions.Add(new RowDefinition() { Height = GridLength.Star });
            Breadcrumbs = new ObservableCollection<Breadcrumb>();
            Breadcrumbs.CollectionChanged += Breadcrumbs_CollectionChanged;
        }

        private void Breadcrumbs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetBreadcrumbButtons();
        }

        void SetBreadcrumbButtons()
        {
            // Width is negative until the grid has been laid out, so building here would produce
            // negative sizes; the later Width change triggers the rebuild.
            if (Width < 0)
            {
                return;
            }
            Children.Clear();
            breadcrumbButtons.Clear();
            if (Breadcrumbs.Count == 0)
            {
                return;
            }
            for (int i = 0; i < Breadcrumbs.Count; i++)
            {
                BreadcrumbButton breadcrumbButton = new BreadcrumbButton(Breadcrumbs[i].Text);
                // Copies the loop counter so each tap command captures its own position rather
                // than the shared loop variable.
                int index = i;
                breadcrumbButton.TappedCommand = new ClickCommand(() =>
                {
                    BreadcrumbSelectedCommand?.Execute(index);
                });
                breadcrumbButtons.Add(breadcrumbButton);
                // A single breadcrumb takes the i == 0 branch and becomes a start button only.
                if (i == 0)
                {
                    breadcrumbButton.BreadcrumbType = BreadcrumbType.StartButton;
                }
                else if (i < Breadcrumbs.Count - 1)
                {
                    breadcrumbButton.BreadcrumbType = BreadcrumbType.MiddleButton;
                }
                else
                {
                    breadcrumbButton.BreadcrumbType = BreadcrumbType.EndButton;
                }
                // Adjacent buttons overlap by 20 units so their shapes can meet. For example,
                // Width 320 with 3 crumbs gives a step of 100 and buttons 120 wide at 0, 100 and
                // 200, so the last one ends exactly at 320.
                var width = (Width - 20) / Breadcrumbs.Count;
                var w = width + 20;
                breadcrumbButton.TranslationX = width * i;
                breadcrumbButton.WidthRequest = w;
                Children.Add(breadcrumbButton);
                // Pushing each new button to the bottom keeps earlier buttons drawn over the
                // 20-unit overlap of the ones after them.
                LowerChild(breadcrumbButton);
            }

            SetSelectedButton();
        }

        void SetSelectedButton()
        {
            if (breadcrumbButtons == null || breadcrumbButtons.Count == 0)
            {
                return;
            }
            for (int i = 0; i < breadcrumbButtons.Count; i++)
            {
                // Buttons 0..SelectedIndex are selected. A negative index selects none and an
                // index past the end selects all.
                breadcrumbButtons[i].IsSelected = i <= SelectedIndex;
                if (i > 0)
                {
                    // The previous button's separator is green only where selection switches
                    // between it and this button. For example, SelectedIndex 1 of 3 leaves button
                    // 0 grey and makes button 1 green.
                    if (breadcrumbButtons[i - 1].IsSelected == breadcrumbButtons[i].IsSelected)
                    {
                        breadcrumbButtons[i - 1].SeperatorColor = Color.FromHex("e1e3de");
                    }
                    else
                    {
                        breadcrumbButtons[i - 1].SeperatorColor = CalbedexColors.CalbedexGreen;
                    }
                }

                // The last button draws no separator stroke.
                breadcrumbButtons[i].ShowSeperatorStroke = i < breadcrumbButtons.Count - 1;
            }
        }
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(Height) || propertyName == nameof(Width))
            {
                SetBreadcrumbButtons();
            }
            else if (propertyName == nameof(SelectedIndex))
            {
                SetSelectedButton();
            }

        }
    }

    public class Breadcrumb
    {
        public string Text { get; set; }
    }
}
