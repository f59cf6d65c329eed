// Stands in for MR.Gestures' IGestureAwareControl: a view that raises gesture events and runs their commands.
using System;
using System.Windows.Input;

namespace MR.Gestures
{
    public interface IGestureAwareControl
    {
        event EventHandler<DownUpEventArgs> Down;
        event EventHandler<DownUpEventArgs> Up;
        event EventHandler<TapEventArgs> Tapping;
        event EventHandler<TapEventArgs> Tapped;
        event EventHandler<TapEventArgs> DoubleTapped;
        event EventHandler<LongPressEventArgs> LongPressing;
        event EventHandler<LongPressEventArgs> LongPressed;
        event EventHandler<PanEventArgs> Panning;
        event EventHandler<PanEventArgs> Panned;
        event EventHandler<PinchEventArgs> Pinching;
        event EventHandler<PinchEventArgs> Pinched;
        event EventHandler<RotateEventArgs> Rotating;
        event EventHandler<RotateEventArgs> Rotated;
        event EventHandler<SwipeEventArgs> Swiped;

        ICommand DownCommand { get; set; }
        ICommand UpCommand { get; set; }
        ICommand TappingCommand { get; set; }
        ICommand TappedCommand { get; set; }
        ICommand DoubleTappedCommand { get; set; }
        ICommand LongPressingCommand { get; set; }
        ICommand LongPressedCommand { get; set; }
        ICommand PanningCommand { get; set; }
        ICommand PannedCommand { get; set; }
        ICommand PinchingCommand { get; set; }
        ICommand PinchedCommand { get; set; }
        ICommand RotatingCommand { get; set; }
        ICommand RotatedCommand { get; set; }
        ICommand SwipedCommand { get; set; }

        /// <summary>Takes the touches of this view (what the platform renderer feeds in).</summary>
        GestureHandler GestureHandler { get; }

        /// <summary>Raises the event and runs the command of the given gesture.</summary>
        void RaiseGesture(GestureKind kind, BaseGestureEventArgs e);
    }
}
