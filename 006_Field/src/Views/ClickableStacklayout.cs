/*
 * A stack layout that raises Clicked when tapped, but only while its bindable Clickable flag is
 * true. The constructor and every later change of Clickable call AddOrRemoveClickGesture. That
 * method either attaches a click gesture that forwards to OnClicked, or removes all click
 * gestures.
 */
using System;
using Common.Extensions;
using MR.Gestures;
using Xamarin.Forms;
using StackLayout = MR.Gestures.StackLayout;

namespace Field.Views
{
    public class ClickableStacklayout : StackLayout
    {
        #region ClickableProperty
        /// <summary>
        /// Defaults to true, so a new layout is clickable until it is set or bound otherwise.
        /// </summary>
        public static readonly BindableProperty ClickableProperty =
            BindableProperty.Create(
                nameof(Clickable),
                typeof(bool),
                typeof(ClickableStacklayout),
                defaultValue: true, defaultBindingMode: BindingMode.TwoWay
                );

        public bool Clickable
        {
            get { return (bool)GetValue(ClickableProperty); }
            set { SetValue(ClickableProperty, value); }
        }
        #endregion

        public event EventHandler Clicked;

        /// <summary>
        /// Reacting here keeps the gesture in step with Clickable, whether the setter or a binding
        /// changed it.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(Clickable))
                AddOrRemoveClickGesture();
        }

        public ClickableStacklayout()
        {
            AddOrRemoveClickGesture();
        }

        private void AddOrRemoveClickGesture()
        {
            if (Clickable)
                this.AddClickGesture(OnClicked);
            else
                this.RemoveAllClickGestures();
        }

        private void OnClicked(VisualElement obj)
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
