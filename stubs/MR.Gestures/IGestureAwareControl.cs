// Stands in for MR.Gestures' IGestureAwareControl: a view that raises gesture events.
namespace MR.Gestures
{
    public interface IGestureAwareControl
    {
        /// <summary>Takes the touches of this view (what the platform renderer feeds in).</summary>
        GestureHandler GestureHandler { get; }

        /// <summary>Raises the event and runs the command of the given gesture.</summary>
        void RaiseGesture(GestureKind kind, BaseGestureEventArgs e);
    }
}
