// Stands in for MR.Gestures' Frame: a Xamarin.Forms Frame that raises gesture events (and runs their
// commands) from the touches its GestureHandler is given.
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace MR.Gestures
{
    public class Frame : Xamarin.Forms.Frame, IGestureAwareControl
    {
        public Frame()
        {
            GestureHandler = new GestureHandler(this);
        }

        public GestureHandler GestureHandler { get; }

        // The events and commands live in the GestureHandler, which raises and runs them.
        public event EventHandler<DownUpEventArgs> Down { add => GestureHandler.AddHandler(GestureKind.Down, value); remove => GestureHandler.RemoveHandler(GestureKind.Down, value); }
        public event EventHandler<DownUpEventArgs> Up { add => GestureHandler.AddHandler(GestureKind.Up, value); remove => GestureHandler.RemoveHandler(GestureKind.Up, value); }
        public event EventHandler<TapEventArgs> Tapping { add => GestureHandler.AddHandler(GestureKind.Tapping, value); remove => GestureHandler.RemoveHandler(GestureKind.Tapping, value); }
        public event EventHandler<TapEventArgs> Tapped { add => GestureHandler.AddHandler(GestureKind.Tapped, value); remove => GestureHandler.RemoveHandler(GestureKind.Tapped, value); }
        public event EventHandler<TapEventArgs> DoubleTapped { add => GestureHandler.AddHandler(GestureKind.DoubleTapped, value); remove => GestureHandler.RemoveHandler(GestureKind.DoubleTapped, value); }
        public event EventHandler<LongPressEventArgs> LongPressing { add => GestureHandler.AddHandler(GestureKind.LongPressing, value); remove => GestureHandler.RemoveHandler(GestureKind.LongPressing, value); }
        public event EventHandler<LongPressEventArgs> LongPressed { add => GestureHandler.AddHandler(GestureKind.LongPressed, value); remove => GestureHandler.RemoveHandler(GestureKind.LongPressed, value); }
        public event EventHandler<PanEventArgs> Panning { add => GestureHandler.AddHandler(GestureKind.Panning, value); remove => GestureHandler.RemoveHandler(GestureKind.Panning, value); }
        public event EventHandler<PanEventArgs> Panned { add => GestureHandler.AddHandler(GestureKind.Panned, value); remove => GestureHandler.RemoveHandler(GestureKind.Panned, value); }
        public event EventHandler<PinchEventArgs> Pinching { add => GestureHandler.AddHandler(GestureKind.Pinching, value); remove => GestureHandler.RemoveHandler(GestureKind.Pinching, value); }
        public event EventHandler<PinchEventArgs> Pinched { add => GestureHandler.AddHandler(GestureKind.Pinched, value); remove => GestureHandler.RemoveHandler(GestureKind.Pinched, value); }
        public event EventHandler<RotateEventArgs> Rotating { add => GestureHandler.AddHandler(GestureKind.Rotating, value); remove => GestureHandler.RemoveHandler(GestureKind.Rotating, value); }
        public event EventHandler<RotateEventArgs> Rotated { add => GestureHandler.AddHandler(GestureKind.Rotated, value); remove => GestureHandler.RemoveHandler(GestureKind.Rotated, value); }
        public event EventHandler<SwipeEventArgs> Swiped { add => GestureHandler.AddHandler(GestureKind.Swiped, value); remove => GestureHandler.RemoveHandler(GestureKind.Swiped, value); }

        public static readonly BindableProperty DownCommandProperty = GestureHandler.CommandProperty(GestureKind.Down);
        public ICommand DownCommand { get => (ICommand)GetValue(DownCommandProperty); set => SetValue(DownCommandProperty, value); }

        public static readonly BindableProperty UpCommandProperty = GestureHandler.CommandProperty(GestureKind.Up);
        public ICommand UpCommand { get => (ICommand)GetValue(UpCommandProperty); set => SetValue(UpCommandProperty, value); }

        public static readonly BindableProperty TappingCommandProperty = GestureHandler.CommandProperty(GestureKind.Tapping);
        public ICommand TappingCommand { get => (ICommand)GetValue(TappingCommandProperty); set => SetValue(TappingCommandProperty, value); }

        public static readonly BindableProperty TappedCommandProperty = GestureHandler.CommandProperty(GestureKind.Tapped);
        public ICommand TappedCommand { get => (ICommand)GetValue(TappedCommandProperty); set => SetValue(TappedCommandProperty, value); }

        public static readonly BindableProperty DoubleTappedCommandProperty = GestureHandler.CommandProperty(GestureKind.DoubleTapped);
        public ICommand DoubleTappedCommand { get => (ICommand)GetValue(DoubleTappedCommandProperty); set => SetValue(DoubleTappedCommandProperty, value); }

        public static readonly BindableProperty LongPressingCommandProperty = GestureHandler.CommandProperty(GestureKind.LongPressing);
        public ICommand LongPressingCommand { get => (ICommand)GetValue(LongPressingCommandProperty); set => SetValue(LongPressingCommandProperty, value); }

        public static readonly BindableProperty LongPressedCommandProperty = GestureHandler.CommandProperty(GestureKind.LongPressed);
        public ICommand LongPressedCommand { get => (ICommand)GetValue(LongPressedCommandProperty); set => SetValue(LongPressedCommandProperty, value); }

        public static readonly BindableProperty PanningCommandProperty = GestureHandler.CommandProperty(GestureKind.Panning);
        public ICommand PanningCommand { get => (ICommand)GetValue(PanningCommandProperty); set => SetValue(PanningCommandProperty, value); }

        public static readonly BindableProperty PannedCommandProperty = GestureHandler.CommandProperty(GestureKind.Panned);
        public ICommand PannedCommand { get => (ICommand)GetValue(PannedCommandProperty); set => SetValue(PannedCommandProperty, value); }

        public static readonly BindableProperty PinchingCommandProperty = GestureHandler.CommandProperty(GestureKind.Pinching);
        public ICommand PinchingCommand { get => (ICommand)GetValue(PinchingCommandProperty); set => SetValue(PinchingCommandProperty, value); }

        public static readonly BindableProperty PinchedCommandProperty = GestureHandler.CommandProperty(GestureKind.Pinched);
        public ICommand PinchedCommand { get => (ICommand)GetValue(PinchedCommandProperty); set => SetValue(PinchedCommandProperty, value); }

        public static readonly BindableProperty RotatingCommandProperty = GestureHandler.CommandProperty(GestureKind.Rotating);
        public ICommand RotatingCommand { get => (ICommand)GetValue(RotatingCommandProperty); set => SetValue(RotatingCommandProperty, value); }

        public static readonly BindableProperty RotatedCommandProperty = GestureHandler.CommandProperty(GestureKind.Rotated);
        public ICommand RotatedCommand { get => (ICommand)GetValue(RotatedCommandProperty); set => SetValue(RotatedCommandProperty, value); }

        public static readonly BindableProperty SwipedCommandProperty = GestureHandler.CommandProperty(GestureKind.Swiped);
        public ICommand SwipedCommand { get => (ICommand)GetValue(SwipedCommandProperty); set => SetValue(SwipedCommandProperty, value); }

        public void RaiseGesture(GestureKind kind, BaseGestureEventArgs e) => GestureHandler.Raise(kind, e);
    }
}
