// Stands in for MR.Gestures' ViewCell: a Xamarin.Forms ViewCell that raises gesture events (and runs their
// commands) from the touches its GestureHandler is given.
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace MR.Gestures
{
    public class ViewCell : Xamarin.Forms.ViewCell, IGestureAwareControl
    {
        public ViewCell()
        {
            GestureHandler = new GestureHandler(this);
        }

        public GestureHandler GestureHandler { get; }

        public event EventHandler<DownUpEventArgs> Down;
        public event EventHandler<DownUpEventArgs> Up;
        public event EventHandler<TapEventArgs> Tapping;
        public event EventHandler<TapEventArgs> Tapped;
        public event EventHandler<TapEventArgs> DoubleTapped;
        public event EventHandler<LongPressEventArgs> LongPressing;
        public event EventHandler<LongPressEventArgs> LongPressed;
        public event EventHandler<PanEventArgs> Panning;
        public event EventHandler<PanEventArgs> Panned;
        public event EventHandler<PinchEventArgs> Pinching;
        public event EventHandler<PinchEventArgs> Pinched;
        public event EventHandler<RotateEventArgs> Rotating;
        public event EventHandler<RotateEventArgs> Rotated;
        public event EventHandler<SwipeEventArgs> Swiped;

        public static readonly BindableProperty DownCommandProperty = BindableProperty.Create(nameof(DownCommand), typeof(ICommand), typeof(ViewCell));
        public ICommand DownCommand
        {
            get => (ICommand)GetValue(DownCommandProperty);
            set => SetValue(DownCommandProperty, value);
        }

        public static readonly BindableProperty UpCommandProperty = BindableProperty.Create(nameof(UpCommand), typeof(ICommand), typeof(ViewCell));
        public ICommand UpCommand
        {
            get => (ICommand)GetValue(UpCommandProperty);
            set => SetValue(UpCommandProperty, value);
        }

        public static readonly BindableProperty TappingCommandProperty = BindableProperty.Create(nameof(TappingCommand), typeof(ICommand), typeof(ViewCell));
        public ICommand TappingCommand
        {
            get => (ICommand)GetValue(TappingCommandProperty);
            set => SetValue(TappingCommandProperty, value);
        }

        public static readonly BindableProperty TappedCommandProperty = BindableProperty.Create(nameof(TappedCommand), typeof(ICommand), typeof(ViewCell));
        public ICommand TappedCommand
        {
            get => (ICommand)GetValue(TappedCommandProperty);
            set => SetValue(TappedCommandProperty, value);
        }

        public static readonly BindableProperty DoubleTappedCommandProperty = BindableProperty.Create(nameof(DoubleTappedCommand), typeof(ICommand), typeof(ViewCell));
        public ICommand DoubleTappedCommand
        {
            get => (ICommand)GetValue(DoubleTappedCommandProperty);
            set => SetValue(DoubleTappedCommandProperty, value);
        }

        public static readonly BindableProperty LongPressingCommandProperty = BindableProperty.Create(nameof(LongPressingCommand), typeof(ICommand), typeof(ViewCell));
        public ICommand LongPressingCommand
        {
            get => (ICommand)GetValue(LongPressingCommandProperty);
            set => SetValue(LongPressingCommandProperty, value);
        }

        public static readonly BindableProperty LongPressedCommandProperty = BindableProperty.Create(nameof(LongPressedCommand), typeof(ICommand), typeof(ViewCell));
        public ICommand LongPressedCommand
        {
            get => (ICommand)GetValue(LongPressedCommandProperty);
            set => SetValue(LongPressedCommandProperty, value);
        }

        public static readonly BindableProperty PanningCommandProperty = BindableProperty.Create(nameof(PanningCommand), typeof(ICommand), typeof(ViewCell));
        public ICommand PanningCommand
        {
            get => (ICommand)GetValue(PanningCommandProperty);
            set => SetValue(PanningCommandProperty, value);
        }

        public static readonly BindableProperty PannedCommandProperty = BindableProperty.Create(nameof(PannedCommand), typeof(ICommand), typeof(ViewCell));
        public ICommand PannedCommand
        {
            get => (ICommand)GetValue(PannedCommandProperty);
            set => SetValue(PannedCommandProperty, value);
        }

        public static readonly BindableProperty PinchingCommandProperty = BindableProperty.Create(nameof(PinchingCommand), typeof(ICommand), typeof(ViewCell));
        public ICommand PinchingCommand
        {
            get => (ICommand)GetValue(PinchingCommandProperty);
            set => SetValue(PinchingCommandProperty, value);
        }

        public static readonly BindableProperty PinchedCommandProperty = BindableProperty.Create(nameof(PinchedCommand), typeof(ICommand), typeof(ViewCell));
        public ICommand PinchedCommand
        {
            get => (ICommand)GetValue(PinchedCommandProperty);
            set => SetValue(PinchedCommandProperty, value);
        }

        public static readonly BindableProperty RotatingCommandProperty = BindableProperty.Create(nameof(RotatingCommand), typeof(ICommand), typeof(ViewCell));
        public ICommand RotatingCommand
        {
            get => (ICommand)GetValue(RotatingCommandProperty);
            set => SetValue(RotatingCommandProperty, value);
        }

        public static readonly BindableProperty RotatedCommandProperty = BindableProperty.Create(nameof(RotatedCommand), typeof(ICommand), typeof(ViewCell));
        public ICommand RotatedCommand
        {
            get => (ICommand)GetValue(RotatedCommandProperty);
            set => SetValue(RotatedCommandProperty, value);
        }

        public static readonly BindableProperty SwipedCommandProperty = BindableProperty.Create(nameof(SwipedCommand), typeof(ICommand), typeof(ViewCell));
        public ICommand SwipedCommand
        {
            get => (ICommand)GetValue(SwipedCommandProperty);
            set => SetValue(SwipedCommandProperty, value);
        }

        public void RaiseGesture(GestureKind kind, BaseGestureEventArgs e)
        {
            switch (kind)
            {
                case GestureKind.Down:
                    Down?.Invoke(this, (DownUpEventArgs)e);
                    Execute(DownCommand, e);
                    break;
                case GestureKind.Up:
                    Up?.Invoke(this, (DownUpEventArgs)e);
                    Execute(UpCommand, e);
                    break;
                case GestureKind.Tapping:
                    Tapping?.Invoke(this, (TapEventArgs)e);
                    Execute(TappingCommand, e);
                    break;
                case GestureKind.Tapped:
                    Tapped?.Invoke(this, (TapEventArgs)e);
                    Execute(TappedCommand, e);
                    break;
                case GestureKind.DoubleTapped:
                    DoubleTapped?.Invoke(this, (TapEventArgs)e);
                    Execute(DoubleTappedCommand, e);
                    break;
                case GestureKind.LongPressing:
                    LongPressing?.Invoke(this, (LongPressEventArgs)e);
                    Execute(LongPressingCommand, e);
                    break;
                case GestureKind.LongPressed:
                    LongPressed?.Invoke(this, (LongPressEventArgs)e);
                    Execute(LongPressedCommand, e);
                    break;
                case GestureKind.Panning:
                    Panning?.Invoke(this, (PanEventArgs)e);
                    Execute(PanningCommand, e);
                    break;
                case GestureKind.Panned:
                    Panned?.Invoke(this, (PanEventArgs)e);
                    Execute(PannedCommand, e);
                    break;
                case GestureKind.Pinching:
                    Pinching?.Invoke(this, (PinchEventArgs)e);
                    Execute(PinchingCommand, e);
                    break;
                case GestureKind.Pinched:
                    Pinched?.Invoke(this, (PinchEventArgs)e);
                    Execute(PinchedCommand, e);
                    break;
                case GestureKind.Rotating:
                    Rotating?.Invoke(this, (RotateEventArgs)e);
                    Execute(RotatingCommand, e);
                    break;
                case GestureKind.Rotated:
                    Rotated?.Invoke(this, (RotateEventArgs)e);
                    Execute(RotatedCommand, e);
                    break;
                case GestureKind.Swiped:
                    Swiped?.Invoke(this, (SwipeEventArgs)e);
                    Execute(SwipedCommand, e);
                    break;
            }
        }

        private static void Execute(ICommand command, object parameter)
        {
            if (command != null && command.CanExecute(parameter))
                command.Execute(parameter);
        }
    }
}
