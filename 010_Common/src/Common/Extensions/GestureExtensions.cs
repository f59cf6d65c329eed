using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Common.Utilities;
using MR.Gestures;
using Xamarin.Forms;

namespace Common.Extensions
{
    /// <summary>
    /// Makes a view clickable: a tap calls the click action (and a long press the long-press one),
    /// and the tap is shown by a short highlight of the background.
    /// </summary>
    public static class GestureExtensions
    {
        /// <summary>
        /// How long the tap highlight stays.
        /// </summary>
        public static readonly TimeSpan HighlightDuration = TimeSpan.FromMilliseconds(150);

        private static readonly ConditionalWeakTable<View, List<Action>> s_removers = new ConditionalWeakTable<View, List<Action>>();

        public static void AddClickGesture(this View view, Action clicked)
        {
            view.AddClickGesture(_ => clicked());
        }

        /// <summary>
        /// Adds the click handling; the tapped view's background flashes <paramref name="backgroundColorOnTouch"/>.
        /// </summary>
        public static void AddClickGesture(this View view, Action<VisualElement> clicked, Color backgroundColorOnTouch)
        {
            view.AddClickGesture(clicked, highlightColor: backgroundColorOnTouch);
        }

        /// <summary>
        /// Adds the click (and long press) handling. The tapped view's background flashes
        /// <paramref name="highlightColor"/> (the list selection colour by default) when
        /// <paramref name="highlightBackground"/> is set or a colour is given, then goes back to
        /// <paramref name="defaultColor"/> (or to what it was). With
        /// <paramref name="disableVisualEffect"/> that element shows the highlight instead of the
        /// tapped view.
        /// </summary>
        public static void AddClickGesture(this View view, Action<VisualElement> clicked, Action<VisualElement> longPressed = null,
            bool highlightBackground = true, Color? highlightColor = null, Color? defaultColor = null, VisualElement disableVisualEffect = null)
        {
            var target = disableVisualEffect ?? view;
            bool highlight = highlightBackground || highlightColor.HasValue;

            void Click()
            {
                if (highlight)
                    Highlight(target, highlightColor ?? CalbedexColors.ListSelectionBackground, defaultColor);
                clicked?.Invoke(view);
            }

            var removers = s_removers.GetOrCreateValue(view);
            if (view is IGestureAwareControl gestureView)
            {
                EventHandler<TapEventArgs> tapped = (s, e) => Click();
                gestureView.Tapped += tapped;
                removers.Add(() => gestureView.Tapped -= tapped);
                if (longPressed != null)
                {
                    EventHandler<LongPressEventArgs> pressed = (s, e) => longPressed(view);
                    gestureView.LongPressed += pressed;
                    removers.Add(() => gestureView.LongPressed -= pressed);
                }
            }
            else
            {
                var tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) => Click();
                view.GestureRecognizers.Add(tap);
                removers.Add(() => view.GestureRecognizers.Remove(tap));
            }
        }

        /// <summary>
        /// Takes away every click handling <see cref="AddClickGesture(View, Action{VisualElement}, Action{VisualElement}, bool, Color?, Color?, VisualElement)"/> added.
        /// </summary>
        public static void RemoveAllClickGestures(this View view)
        {
            if (!s_removers.TryGetValue(view, out var removers))
                return;
            foreach (var remove in removers)
                remove();
            removers.Clear();
        }

        private static void Highlight(VisualElement target, Color highlightColor, Color? defaultColor)
        {
            var restore = defaultColor ?? target.BackgroundColor;
            target.BackgroundColor = highlightColor;
            Device.StartTimer(HighlightDuration, () =>
            {
                target.BackgroundColor = restore;
                return false;
            });
        }
    }
}
