/*
 * An editor that asks to be re-measured after every text change so its height follows its content,
 * while never measuring taller than MaxHeight.
 */
using Common.Controls;
using Field.Views.Topics;
using Xamarin.Forms;

namespace Field.Controls
{
    public class ChatEditor : Editor
    {
        public static readonly BindableProperty MaxHeightProperty = BindableProperty.Create(nameof(MaxHeight), typeof(double), typeof(ChatEditor), 0.0);
        /// <summary>
        /// The setter is private, so the cap is changed through MaxHeightProperty.
        /// </summary>
        public double MaxHeight
        {
            get => (double)GetValue(MaxHeightProperty);
            private set => SetValue(MaxHeightProperty, value);
        }
        public ChatEditor() : base()
        {
            base.TextChanged += Editor_TextChanged;
        }

        private void Editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            InvalidateMeasure();
        }
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // Caps the height passed to the base measure. For example, a constraint of 300 with
            // MaxHeight 120 is measured at 120.
            if (heightConstraint > MaxHeight)
            {
                heightConstraint = MaxHeight;
            }
            return base.OnMeasure(widthConstraint, heightConstraint);
        }
    }

    public class ChatMessageInputFrame : Common.Controls.ExtendedFrame
    {
    }
}
