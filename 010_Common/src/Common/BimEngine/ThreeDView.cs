using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BimServer.Shared.Lucene;
using Common.DependencyServices;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;
using Xamarin.Forms;

namespace Common.BimEngine
{
    /// <summary>
    /// The 3D view of a building model. It keeps the camera (position, direction, field of view)
    /// and what is shown (the Engine), turns gestures into camera moves, and answers picks by
    /// casting rays against the element boxes of the element index. The platform renderer draws
    /// the scene and hands back screenshots; the engine is ready once its first frame is drawn.
    /// </summary>
    public class ThreeDView : ContentView, IDisposable
    {
        /// <summary>
        /// What a tapped or picked object of the 3D view is.
        /// </summary>
        public enum Element3DType
        {
            None,
            IFCelement,
            Room,
            Zone,
            Registration
        }

        /// <summary>
        /// Radians the camera turns per layout unit dragged.
        /// </summary>
        public const double RotationPerUnit = 0.005;

        /// <summary>
        /// Site units the camera moves per doubling of a pinch.
        /// </summary>
        public const double MovePerPinch = 2.0;

        public readonly Engine engine = new Engine();

        readonly Action<bool> _engineReady;
        readonly MR.Gestures.ContentView _gestureView;
        bool _engineStarted;
        Double3 _cameraDirection = new Double3(0, 0, -1);

        public event EventHandler<Point?> Tapped;
        public event EventHandler<Double2> Rotated;
        public event EventHandler<Double3> Moved;
        public event EventHandler<int> ElementSelected;
        public event EventHandler<byte[]> ScreenshotTaken;
        public event EventHandler GPUBuffersDisposed;
        public event Action FreeFilesDeleted;

        /// <summary>
        /// Raised when the view wants a new frame (force: even if nothing changed).
        /// </summary>
        public event EventHandler<bool> RefreshRequested;

        public ThreeDView(Action<bool> engineReady)
        {
            _engineReady = engineReady;
            Renderer = DependencyService.Get<IOpenGlRenderer>(DependencyFetchTarget.NewInstance);
            _gestureView = Renderer?.Init(OnDisplay, true) ?? new MR.Gestures.ContentView();
            Content = _gestureView;
            _gestureView.Panning += (s, e) => Rotate(e.DeltaDistance.X, e.DeltaDistance.Y);
            _gestureView.Pinching += (s, e) => MoveForward(Math.Log(e.DeltaScale, 2) * MovePerPinch);
            _gestureView.Tapped += (s, e) => Tap(e.Center);
            engine.Changed += (s, e) => RequestRefresh();
        }

        public IOpenGlRenderer Renderer { get; }

        public bool CanFreeMode { get; private set; }
        public bool FreeMode { get; set; }
        public bool AllowElevationControl { get; set; } = true;
        public bool DisplayMeasurementsAsMetric { get; set; } = true;
        public bool RendererVisible { get; private set; } = true;
        public bool IncludeOnDisplay { get; private set; }
        public bool IsMeasuring { get; private set; }
        public bool ShowMeasureAxes { get; private set; }
        public bool IsAxisMeasureCutting { get; private set; }
        public float AxisMeasureClipOffset { get; private set; }
        public bool IsCuttingAtSelection { get; private set; }
        public bool ScreenshotRequested { get; private set; }

        /// <summary>
        /// Vertical field of view in degrees.
        /// </summary>
        public double FieldOfViewY { get; set; } = 60;

        public Double3 Position { get; private set; }

        /// <summary>
        /// The viewing direction, always of length 1.
        /// </summary>
        public Double3 CameraDirection
        {
            get => _cameraDirection;
            set
            {
                _cameraDirection = value.LengthSq() > 0 ? value.Normalize() : new Double3(0, 0, -1);
                RequestRefresh();
            }
        }

        /// <summary>
        /// Where and in which direction the last tap hit the model.
        /// </summary>
        public Double3 ClickPosition { get; private set; }
        public Double3 ClickDirection { get; private set; }

        public int SelectedID
        {
            get => engine.MarkedID;
            set => engine.MarkedID = value;
        }

        /// <summary>
        /// The deviation shown with the selected element, if any.
        /// </summary>
        public object DeviationElement { get; set; }

        public void SetScene(Loader.LoadedModelData scene)
        {
            engine.SetScene(scene);
        }

        public void SetPosition(Double3 position)
        {
            Position = position;
            RequestRefresh();
        }

        public void RequestRefresh(bool force = false)
        {
            RefreshRequested?.Invoke(this, force);
            Renderer?.RequestRefresh();
        }

        /// <summary>
        /// A frame of the platform renderer (on its thread): the first makes the engine ready for
        /// free mode and tells the page so on the main thread; a requested screenshot is read back
        /// from the frame.
        /// </summary>
        void OnDisplay(Rectangle rect)
        {
            if (!_engineStarted)
            {
                _engineStarted = true;
                Device.BeginInvokeOnMainThread(() =>
                {
                    CanFreeMode = true;
                    _engineReady?.Invoke(CanFreeMode);
                });
            }
            Renderer.Clear(1, 1, 1, true);
            if (ScreenshotRequested)
            {
                OnScreenshotTaken(Renderer.BackbufferToJpeg());
            }
        }

        public void IncludeOnDisplayInContext()
        {
            IncludeOnDisplay = true;
        }

        public void SetRendererVisibility(bool visible)
        {
            RendererVisible = visible;
            _gestureView.IsVisible = visible;
            if (visible)
            {
                RequestRefresh(true);
            }
        }

        public void CutAtSelection(bool cut)
        {
            IsCuttingAtSelection = cut;
            RequestRefresh(true);
        }

        public void StartMeasuring()
        {
            IsMeasuring = true;
            RequestRefresh(true);
        }

        public void StopMeasuring()
        {
            IsMeasuring = false;
            ShowMeasureAxes = false;
            IsAxisMeasureCutting = false;
            AxisMeasureClipOffset = 0;
            RequestRefresh(true);
        }

        public void MeasureAxes(bool show)
        {
            ShowMeasureAxes = show;
            RequestRefresh(true);
        }

        public void AxisMeasureCut(bool cut)
        {
            IsAxisMeasureCutting = cut;
            RequestRefresh(true);
        }

        /// <summary>
        /// Moves the measuring clip plane by offset site units.
        /// </summary>
        public void AxisMeasureAdjustClipPlane(float offset)
        {
            AxisMeasureClipOffset += offset;
            RequestRefresh(true);
        }

        public void DeselectElement(bool refresh)
        {
            engine.MarkedID = 0;
            DeviationElement = null;
            if (refresh)
            {
                RequestRefresh(true);
            }
        }

        /// <summary>
        /// Asks the renderer for a screenshot; it arrives through ScreenshotTaken.
        /// </summary>
        public void TakeScreenshot()
        {
            ScreenshotRequested = true;
            RequestRefresh(true);
        }

        /// <summary>
        /// Called by the renderer with the captured frame.
        /// </summary>
        public void OnScreenshotTaken(byte[] image)
        {
            ScreenshotRequested = false;
            ScreenshotTaken?.Invoke(this, image);
        }

        public void DisposeGPUBuffers()
        {
            foreach (var node in engine.Scene?.Nodes ?? new List<BimServer.Rendering.SlimNode>())
            {
                node.ReleaseMemory();
            }
            GPUBuffersDisposed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when the model files were deleted while shown.
        /// </summary>
        public void OnFreeFilesDeleted()
        {
            engine.SetScene(null);
            FreeFilesDeleted?.Invoke();
        }

        /// <summary>
        /// The centre of the model's box; the origin without a model.
        /// </summary>
        public Double3 GetModelCenterPoint()
        {
            var boxes = (engine.Scene?.Nodes ?? new List<BimServer.Rendering.SlimNode>()).Where(n => n.WorldBoundingBox != null).Select(n => n.WorldBoundingBox.ToAABB()).ToList();
            if (boxes.Count == 0)
            {
                return Double3.Zero;
            }
            var min = boxes.Select(b => b.Min).Aggregate(Double3.Min);
            var max = boxes.Select(b => b.Max).Aggregate(Double3.Max);
            return (min + max) * 0.5;
        }

        /// <summary>
        /// Casts a ray from the camera along direction; the result is the nearest shown element
        /// within maxDistance and the normal of the face hit, or (0, zero) for none.
        /// </summary>
        public void GetElementFromRay(Double3 direction, float maxDistance, TaskCompletionSource<Tuple<int, Double3>> result)
        {
            Task.Run(() =>
            {
                try
                {
                    var hit = Pick(Position, direction, maxDistance);
                    result.TrySetResult(Tuple.Create(hit?.ID ?? 0, hit?.Normal.ToDouble3() ?? Double3.Zero));
                }
                catch (Exception e)
                {
                    result.TrySetException(e);
                }
            });
        }

        /// <summary>
        /// What lies straight below the camera (the floor); ID 0 when nothing does.
        /// </summary>
        public Task<PickInfo> GetFloorYPos()
        {
            return Task.Run(() => Pick(Position, new Double3(0, -1, 0), double.PositiveInfinity) ?? new PickInfo { Position = Position.ToFloat3(), Normal = new Float3(0, 1, 0) });
        }

        /// <summary>
        /// The nearest shown element whose box the ray from origin along direction enters within
        /// maxDistance; null when none does (or no model is loaded).
        /// </summary>
        public PickInfo Pick(Double3 origin, Double3 direction, double maxDistance)
        {
            var dir = engine.Scene?.ElementsDirName;
            if (string.IsNullOrEmpty(dir) || direction.LengthSq() == 0)
            {
                return null;
            }
            direction = direction.Normalize();

            PickInfo best = null;
            double bestT = maxDistance;
            foreach (var element in LuceneAccess.GetIndex(dir).Values)
            {
                if (!engine.IsShown(element.ElementID))
                {
                    continue;
                }
                var min = new Double3(element.CenterX - element.SizeX / 2, element.MinY, element.CenterZ - element.SizeZ / 2);
                var max = new Double3(element.CenterX + element.SizeX / 2, element.MaxY, element.CenterZ + element.SizeZ / 2);
                if (RayBox(origin, direction, min, max, out var t, out var normal) && t <= bestT)
                {
                    bestT = t;
                    best = new PickInfo { ID = element.ElementID, Position = (origin + direction * t).ToFloat3(), Normal = normal.ToFloat3() };
                }
            }
            return best;
        }

        static bool RayBox(Double3 origin, Double3 direction, Double3 min, Double3 max, out double t, out Double3 normal)
        {
            double tMin = 0, tMax = double.PositiveInfinity;
            normal = Double3.Zero;
            var o = new[] { origin.X, origin.Y, origin.Z };
            var d = new[] { direction.X, direction.Y, direction.Z };
            var lo = new[] { min.X, min.Y, min.Z };
            var hi = new[] { max.X, max.Y, max.Z };
            int hitAxis = -1;
            double hitSign = 0;

            for (int axis = 0; axis < 3; axis++)
            {
                if (Math.Abs(d[axis]) < 1e-12)
                {
                    if (o[axis] < lo[axis] || o[axis] > hi[axis])
                    {
                        t = 0;
                        return false;
                    }
                    continue;
                }
                double t1 = (lo[axis] - o[axis]) / d[axis];
                double t2 = (hi[axis] - o[axis]) / d[axis];
                double sign = -1;
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                    sign = 1;
                }
                if (t1 > tMin)
                {
                    tMin = t1;
                    hitAxis = axis;
                    hitSign = sign;
                }
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax)
                {
                    t = 0;
                    return false;
                }
            }

            t = tMin;
            if (hitAxis >= 0)
            {
                var n = new double[3];
                n[hitAxis] = hitSign;
                normal = new Double3(n[0], n[1], n[2]);
            }
            return true;
        }

        /// <summary>
        /// Turns the camera: dx to the side (about the vertical axis), dy up and down.
        /// </summary>
        public void Rotate(double dx, double dy)
        {
            double yaw = -dx * RotationPerUnit;
            double pitch = -dy * RotationPerUnit;
            var d = CameraDirection;
            var rotated = new Double3(d.X * Math.Cos(yaw) - d.Z * Math.Sin(yaw), d.Y, d.X * Math.Sin(yaw) + d.Z * Math.Cos(yaw));
            double horizontal = Math.Sqrt(rotated.X * rotated.X + rotated.Z * rotated.Z);
            double angle = Math.Atan2(rotated.Y, horizontal);
            // The camera never turns past straight up or down.
            double newAngle = Math.Max(-1.5, Math.Min(1.5, angle + pitch));
            if (horizontal > 0)
            {
                rotated = new Double3(rotated.X / horizontal * Math.Cos(newAngle), Math.Sin(newAngle), rotated.Z / horizontal * Math.Cos(newAngle));
            }
            CameraDirection = rotated;
            Rotated?.Invoke(this, new Double2(dx, dy));
        }

        /// <summary>
        /// Moves the camera along its direction; without elevation control it stays at its height.
        /// </summary>
        public void MoveForward(double distance)
        {
            if (double.IsNaN(distance) || distance == 0)
            {
                return;
            }
            var step = CameraDirection * distance;
            if (!AllowElevationControl)
            {
                step = new Double3(step.X, 0, step.Z);
            }
            SetPosition(Position + step);
            Moved?.Invoke(this, Position);
        }

        /// <summary>
        /// The direction from the camera through a point of the view (layout units).
        /// </summary>
        public Double3 GetRayDirection(Point point)
        {
            double width = Width > 0 ? Width : 1, height = Height > 0 ? Height : 1;
            double tanY = Math.Tan(FieldOfViewY * Math.PI / 360);
            double x = (point.X / width * 2 - 1) * tanY * width / height;
            double y = (1 - point.Y / height * 2) * tanY;

            var forward = CameraDirection;
            var right = Double3.Cross(forward, new Double3(0, 1, 0));
            right = right.LengthSq() > 0 ? right.Normalize() : new Double3(1, 0, 0);
            var up = Double3.Cross(right, forward);
            return (forward + right * x + up * y).Normalize();
        }

        void Tap(Point point)
        {
            ClickDirection = GetRayDirection(point);
            PickInfo hit = null;
            try
            {
                hit = Pick(Position, ClickDirection, double.PositiveInfinity);
            }
            catch (System.IO.IOException)
            {
            }
            ClickPosition = hit?.Position.ToDouble3() ?? Position;
            Tapped?.Invoke(this, point);
            if (hit != null && hit.ID > 0)
            {
                ElementSelected?.Invoke(this, hit.ID);
            }
        }

        public void Dispose()
        {
            engine.SetScene(null);
            RendererVisible = false;
        }
    }
}
