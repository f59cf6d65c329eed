// Part of the MR.Gestures stand-in: what the library's platform renderers do. It takes the touches of one
// view (id and position in the view's coordinates) and raises the view's gestures from them:
// Down/Up per finger, Tapping on each tap and Tapped once no further tap follows within
// Settings.MsUntilTapped, DoubleTapped, LongPressing/LongPressed after Settings.MsUntilLongPress,
// Panning/Panned once the touches moved more than Settings.MinimumPanDistance, Swiped when a pan ends fast,
// Pinching/Pinched and Rotating/Rotated while two fingers move. It also holds the view's gesture events and
// the command properties every gesture view shares, so that the views only hand on to it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace MR.Gestures
{
    /// <summary>
    /// Platform code reports each finger through TouchDown, TouchMove, TouchUp or TouchCancel, or
    /// through Tap. Each call updates the shared touch state under _lock and collects event args,
    /// then raises them only after the lock is released. Raising goes through the view's
    /// RaiseGesture, which comes back to Raise: Raise invokes the handlers stored by AddHandler,
    /// with the view as sender, and then runs the view's bound command if it can execute.
    /// LongPressing and Tapped come from delayed tasks, which compare the _downSequence or
    /// _tapSequence value they captured with the current one and give up if anything happened in
    /// between. Those tasks run on the main thread once Forms has a platform, and run directly
    /// otherwise. Pinch and rotation use only the first two touches in _touches.
    /// </summary>
    public class GestureHandler
    {
        private readonly IGestureAwareControl _control;
        private readonly object _lock = new object();

        // Touches now on the view, by id, in the order they came down.
        private readonly List<KeyValuePair<int, Point>> _touches = new List<KeyValuePair<int, Point>>();

        private DateTime _firstDownTime;
        private Point _startCenter;
        private Point _lastCenter;
        private DateTime _lastMoveTime;
        private Point _velocity;
        private bool _moved;
        private bool _isPanning;
        private bool _isPinching;
        private bool _longPressRaised;
        private int _downSequence;

        private double _pinchStartDistance;
        private double _lastPinchDistance;
        private double _rotateStartAngle;
        private double _lastAngle;

        private int _tapCount;
        private int _tapSequence;
        private DateTime _lastTapTime;
        private Point[] _lastTapTouches = new Point[0];

        // The gesture events of the view, by gesture, and what raises each with its own event args type.
        private readonly Dictionary<GestureKind, Delegate> _handlers = new Dictionary<GestureKind, Delegate>();
        private readonly Dictionary<GestureKind, Action<BaseGestureEventArgs>> _raisers = new Dictionary<GestureKind, Action<BaseGestureEventArgs>>();

        // The views' gesture command properties (DownCommand ... SwipedCommand), one per gesture, shared by every view.
        private static readonly BindableProperty[] s_commandProperties = ((GestureKind[])Enum.GetValues(typeof(GestureKind)))
            .Select(kind => BindableProperty.Create(kind + "Command", typeof(ICommand), typeof(IGestureAwareControl)))
            .ToArray();

        public GestureHandler(IGestureAwareControl control)
        {
            _control = control;
        }

        /// <summary>The bindable property of the view's command for the gesture.</summary>
        public static BindableProperty CommandProperty(GestureKind kind) => s_commandProperties[(int)kind];

        /// <summary>Adds a handler to the view's event of the gesture.</summary>
        public void AddHandler<T>(GestureKind kind, EventHandler<T> value) where T : BaseGestureEventArgs
        {
            lock (_handlers)
            {
                _handlers.TryGetValue(kind, out var current);
                SetHandler(kind, (EventHandler<T>)Delegate.Combine(current, value));
            }
        }

        /// <summary>Takes a handler from the view's event of the gesture.</summary>
        public void RemoveHandler<T>(GestureKind kind, EventHandler<T> value) where T : BaseGestureEventArgs
        {
            lock (_handlers)
            {
                _handlers.TryGetValue(kind, out var current);
                SetHandler(kind, (EventHandler<T>)Delegate.Remove(current, value));
            }
        }

        private void SetHandler<T>(GestureKind kind, EventHandler<T> handler) where T : BaseGestureEventArgs
        {
            _handlers[kind] = handler;
            _raisers[kind] = e => handler?.Invoke(_control, (T)e);
        }

        /// <summary>Raises the view's event of the gesture, then runs the view's command for it.</summary>
        public void Raise(GestureKind kind, BaseGestureEventArgs e)
        {
            Action<BaseGestureEventArgs> raise;
            lock (_handlers)
                _raisers.TryGetValue(kind, out raise);
            raise?.Invoke(e);
            var command = (ICommand)((BindableObject)_control).GetValue(CommandProperty(kind));
            if (command != null && command.CanExecute(e))
                command.Execute(e);
        }

        public int NumberOfTouches
        {
            get { lock (_lock) return _touches.Count; }
        }

        /// <summary>A finger came down at the position.</summary>
        public void TouchDown(int id, Point position)
        {
            BaseGestureEventArgs down;
            int sequence;
            lock (_lock)
            {
                _touches.RemoveAll(t => t.Key == id);
                _touches.Add(new KeyValuePair<int, Point>(id, position));
                var now = DateTime.UtcNow;
                if (_touches.Count == 1)
                {
                    _firstDownTime = now;
                    _startCenter = position;
                    _moved = false;
                    _isPanning = false;
                    _isPinching = false;
                    _longPressRaised = false;
                    _velocity = Point.Zero;
                    // A new touch sequence after the tap window starts a new tap count.
                    if ((now - _lastTapTime).TotalMilliseconds > Settings.MsUntilTapped)
                        _tapCount = 0;
                }
                _lastCenter = CurrentCenter();
                _lastMoveTime = now;
                ResetTwoFingerReference();
                sequence = ++_downSequence;
                down = Args(new DownUpEventArgs { TriggeringTouches = new[] { id } });
            }
            _control.RaiseGesture(GestureKind.Down, down);

            if (NumberOfTouches == 1)
                ScheduleLongPress(sequence);
        }

        /// <summary>A finger that is down moved to the position.</summary>
        public void TouchMove(int id, Point position)
        {
            var raise = new List<(GestureKind, BaseGestureEventArgs)>();
            lock (_lock)
            {
                var index = _touches.FindIndex(t => t.Key == id);
                if (index < 0)
                    return;
                _touches[index] = new KeyValuePair<int, Point>(id, position);

                var now = DateTime.UtcNow;
                var center = CurrentCenter();
                var total = new Point(center.X - _startCenter.X, center.Y - _startCenter.Y);
                if (!_moved && Math.Sqrt(total.X * total.X + total.Y * total.Y) > Settings.MinimumPanDistance)
                    _moved = true;

                if (_moved)
                {
                    var delta = new Point(center.X - _lastCenter.X, center.Y - _lastCenter.Y);
                    var seconds = Math.Max((now - _lastMoveTime).TotalSeconds, 0.001);
                    _velocity = new Point(delta.X / seconds, delta.Y / seconds);
                    _isPanning = true;
                    raise.Add((GestureKind.Panning, Args(new PanEventArgs { DeltaDistance = delta, TotalDistance = total, Velocity = _velocity })));
                    _lastCenter = center;
                    _lastMoveTime = now;
                }

                if (_touches.Count >= 2)
                {
                    var distance = TwoFingerDistance();
                    var angle = TwoFingerAngle();
                    if (_pinchStartDistance > 0 && Math.Abs(distance - _lastPinchDistance) > double.Epsilon)
                    {
                        _isPinching = true;
                        raise.Add((GestureKind.Pinching, Args(new PinchEventArgs
                        {
                            Distance = distance,
                            DeltaScale = distance / _lastPinchDistance,
                            TotalScale = distance / _pinchStartDistance
                        })));
                        _lastPinchDistance = distance;
                    }
                    var deltaAngle = NormalizeAngle(angle - _lastAngle);
                    if (Math.Abs(deltaAngle) > double.Epsilon)
                    {
                        _isPinching = true;
                        raise.Add((GestureKind.Rotating, Args(new RotateEventArgs
                        {
                            Angle = angle,
                            DeltaAngle = deltaAngle,
                            TotalAngle = NormalizeAngle(angle - _rotateStartAngle)
                        })));
                        _lastAngle = angle;
                    }
                }
            }
            foreach (var (kind, e) in raise)
                _control.RaiseGesture(kind, e);
        }

        /// <summary>A finger went up at the position.</summary>
        public void TouchUp(int id, Point position)
        {
            var raise = new List<(GestureKind, BaseGestureEventArgs)>();
            int tapSequence = 0;
            lock (_lock)
            {
                var index = _touches.FindIndex(t => t.Key == id);
                if (index < 0)
                    return;
                _touches[index] = new KeyValuePair<int, Point>(id, position);

                // Up reports the touches as they were while the finger was still down.
                raise.Add((GestureKind.Up, Args(new DownUpEventArgs { TriggeringTouches = new[] { id } })));
                var touchesBefore = _touches.Select(t => t.Value).ToArray();
                _touches.RemoveAt(index);

                if (_touches.Count < 2 && _isPinching)
                {
                    raise.Add((GestureKind.Pinched, Args(new PinchEventArgs { Distance = _lastPinchDistance, DeltaScale = 1, TotalScale = _pinchStartDistance > 0 ? _lastPinchDistance / _pinchStartDistance : 1 }, touchesBefore)));
                    raise.Add((GestureKind.Rotated, Args(new RotateEventArgs { Angle = _lastAngle, TotalAngle = NormalizeAngle(_lastAngle - _rotateStartAngle) }, touchesBefore)));
                }

                if (_touches.Count == 0)
                {
                    var now = DateTime.UtcNow;
                    if (_isPanning)
                    {
                        var total = new Point(position.X - _startCenter.X, position.Y - _startCenter.Y);
                        if (touchesBefore.Length > 1)
                            total = new Point(_lastCenter.X - _startCenter.X, _lastCenter.Y - _startCenter.Y);
                        raise.Add((GestureKind.Panned, Args(new PanEventArgs { TotalDistance = total, Velocity = _velocity }, touchesBefore)));
                        var speed = Math.Sqrt(_velocity.X * _velocity.X + _velocity.Y * _velocity.Y);
                        if (speed >= Settings.MinimumSwipeVelocity && !_isPinching)
                            raise.Add((GestureKind.Swiped, Args(new SwipeEventArgs { Direction = DirectionOf(_velocity), Velocity = _velocity }, touchesBefore)));
                    }
                    else if (_longPressRaised)
                    {
                        raise.Add((GestureKind.LongPressed, Args(new LongPressEventArgs { Duration = (long)(now - _firstDownTime).TotalMilliseconds }, touchesBefore)));
                    }
                    else if (!_moved && !_isPinching)
                    {
                        _tapCount++;
                        _lastTapTime = now;
                        _lastTapTouches = touchesBefore;
                        tapSequence = ++_tapSequence;
                        raise.Add((GestureKind.Tapping, Args(new TapEventArgs { NumberOfTaps = _tapCount }, touchesBefore)));
                        if (_tapCount == 2)
                            raise.Add((GestureKind.DoubleTapped, Args(new TapEventArgs { NumberOfTaps = 2 }, touchesBefore)));
                    }
                    _downSequence++;
                }
                else
                {
                    _lastCenter = CurrentCenter();
                    ResetTwoFingerReference();
                }
            }
            foreach (var (kind, e) in raise)
                _control.RaiseGesture(kind, e);

            if (tapSequence != 0)
                ScheduleTapped(tapSequence);
        }

        /// <summary>The platform took the touches away (e.g. a scroll view took over): everything ends as cancelled.</summary>
        public void TouchCancel()
        {
            var raise = new List<(GestureKind, BaseGestureEventArgs)>();
            lock (_lock)
            {
                if (_touches.Count == 0)
                    return;
                var e = Args(new DownUpEventArgs { TriggeringTouches = _touches.Select(t => t.Key).ToArray() });
                e.Cancelled = true;
                raise.Add((GestureKind.Up, e));
                if (_isPanning)
                {
                    var panned = Args(new PanEventArgs { TotalDistance = new Point(_lastCenter.X - _startCenter.X, _lastCenter.Y - _startCenter.Y) });
                    panned.Cancelled = true;
                    raise.Add((GestureKind.Panned, panned));
                }
                _touches.Clear();
                _downSequence++;
                _tapCount = 0;
                _tapSequence++;
            }
            foreach (var (kind, e) in raise)
                _control.RaiseGesture(kind, e);
        }

        /// <summary>A finger touched the position and went up at once.</summary>
        public void Tap(Point position, int id = 0)
        {
            TouchDown(id, position);
            TouchUp(id, position);
        }

        private void ScheduleLongPress(int sequence)
        {
            Task.Delay(Settings.MsUntilLongPress).ContinueWith(_ => Dispatch(() =>
            {
                BaseGestureEventArgs e = null;
                lock (_lock)
                {
                    if (sequence != _downSequence || _touches.Count != 1 || _moved || _isPinching)
                        return;
                    _longPressRaised = true;
                    e = Args(new LongPressEventArgs { Duration = (long)(DateTime.UtcNow - _firstDownTime).TotalMilliseconds });
                }
                _control.RaiseGesture(GestureKind.LongPressing, e);
            }));
        }

        private void ScheduleTapped(int sequence)
        {
            Task.Delay(Settings.MsUntilTapped).ContinueWith(_ => Dispatch(() =>
            {
                BaseGestureEventArgs e;
                lock (_lock)
                {
                    // Another tap, or a finger still down, means the sequence is not over yet.
                    if (sequence != _tapSequence || _touches.Count > 0)
                        return;
                    e = Args(new TapEventArgs { NumberOfTaps = _tapCount }, _lastTapTouches);
                    _tapCount = 0;
                }
                _control.RaiseGesture(GestureKind.Tapped, e);
            }));
        }

        private static void Dispatch(Action action)
        {
            if (HasPlatform)
                Device.BeginInvokeOnMainThread(action);
            else
                action();
        }

        /// <summary>Whether Forms.Init set up a platform (its getter throws when not).</summary>
        private static bool HasPlatform
        {
            get
            {
                try
                {
                    return Device.PlatformServices != null;
                }
                catch (InvalidOperationException)
                {
                    return false;
                }
            }
        }

        private T Args<T>(T e, Point[] touches = null) where T : BaseGestureEventArgs
        {
            e.Touches = touches ?? _touches.Select(t => t.Value).ToArray();
            e.Sender = _control;
            e.ViewPosition = ViewPosition();
            return e;
        }

        private Rectangle ViewPosition()
        {
            if (_control is VisualElement element)
                return element.Bounds;
            if (_control is Xamarin.Forms.ViewCell cell && cell.View != null)
                return cell.View.Bounds;
            return Rectangle.Zero;
        }

        private Point CurrentCenter()
        {
            if (_touches.Count == 0)
                return Point.Zero;
            return new Point(_touches.Average(t => t.Value.X), _touches.Average(t => t.Value.Y));
        }

        private void ResetTwoFingerReference()
        {
            if (_touches.Count >= 2)
            {
                _pinchStartDistance = _lastPinchDistance = TwoFingerDistance();
                _rotateStartAngle = _lastAngle = TwoFingerAngle();
            }
            else
            {
                _pinchStartDistance = _lastPinchDistance = 0;
            }
        }

        private double TwoFingerDistance()
        {
            var a = _touches[0].Value;
            var b = _touches[1].Value;
            return Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y));
        }

        private double TwoFingerAngle()
        {
            var a = _touches[0].Value;
            var b = _touches[1].Value;
            return Math.Atan2(b.Y - a.Y, b.X - a.X) * 180 / Math.PI;
        }

        private static double NormalizeAngle(double angle)
        {
            while (angle > 180) angle -= 360;
            while (angle <= -180) angle += 360;
            return angle;
        }

        private static Direction DirectionOf(Point velocity)
        {
            if (Math.Abs(velocity.X) > 2 * Math.Abs(velocity.Y))
                return velocity.X > 0 ? Direction.Right : Direction.Left;
            if (Math.Abs(velocity.Y) > 2 * Math.Abs(velocity.X))
                return velocity.Y > 0 ? Direction.Down : Direction.Up;
            return Direction.NotClear;
        }
    }
}
