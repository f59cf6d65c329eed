using System;
using System.IO;
using Common.BimEngine;
using Common.DependencyServices;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;
using Xamarin.Forms;

namespace Common.Controls
{
    /// <summary>
    /// Shows a 360° (equirectangular) photo around the viewer. Dragging turns the view (heading
    /// and pitch), and a released drag keeps turning and slows down. The platform's OpenGL
    /// renderer draws it; without one (IOpenGlRenderer not registered) the view stays empty.
    /// </summary>
    public class SphericalView : ContentView, IDisposable
    {
        /// <summary>
        /// Radians the view turns per layout unit dragged.
        /// </summary>
        public const double RotationPerUnit = 0.005;

        public readonly SphericalController controller = new SphericalController();
        protected readonly MR.Gestures.ContentView rendererView;
        protected readonly Panner panner;

        /// <summary>
        /// Set when the live stream the view shows could not be reached; nothing is drawn then.
        /// </summary>
        protected bool connectionFailed;

        /// <summary>
        /// Set to have the next frame read back and handed to onScreenshotTaken as a jpeg.
        /// </summary>
        protected bool takeScreenshot;

        Texture _texture;

        /// <summary>
        /// Raised (by the view and its subclasses) with the new view direction when it changes.
        /// </summary>
        public EventHandler<Double3> ControllerDirectionChanged;

        public Action<byte[]> onScreenshotTaken;

        public SphericalView()
        {
            Renderer = DependencyService.Get<IOpenGlRenderer>(DependencyFetchTarget.NewInstance);
            rendererView = Renderer?.Init(OnDisplay, false) ?? new MR.Gestures.ContentView();
            Content = rendererView;
            panner = new Panner(this);
            rendererView.Panning += (s, e) => panner.Pan(e.DeltaDistance.X, e.DeltaDistance.Y);
            rendererView.Panned += (s, e) => panner.Release();
        }

        public IOpenGlRenderer Renderer { get; }

        /// <summary>
        /// Whether the picture comes from a live camera stream, so every frame is drawn anew.
        /// </summary>
        public bool IsLivestream { get; set; }

        public Double3 GetViewDirection()
        {
            return controller.GetViewDirection();
        }

        /// <summary>
        /// The view and projection of the camera at eye, looking where the controller looks.
        /// </summary>
        protected Double4x4 GetCurrentViewProjection(Double3 eye)
        {
            return controller.GetViewMatrix(eye) * controller.GetProjectionMatrix();
        }

        protected void RequestRefresh()
        {
            Renderer?.RequestRefresh();
        }

        protected void ClearScene(Color color)
        {
            Renderer?.Clear((float)color.R, (float)color.G, (float)color.B, true);
        }

        /// <summary>
        /// Shows the photo in stream; onCorruptedImageError is called when it can't be read.
        /// </summary>
        public void SetTexture(Stream stream, Action onCorruptedImageError = null)
        {
            if (Renderer == null)
            {
                return;
            }
            Texture texture;
            try
            {
                texture = Renderer.CreateTexture(stream, Guid.NewGuid() + ".jpg");
            }
            catch (Exception)
            {
                onCorruptedImageError?.Invoke();
                return;
            }
            lock (rendererView)
            {
                _texture?.Dispose();
                _texture = texture;
            }
            RequestRefresh();
        }

        public void SetRendererVisibility(bool visible)
        {
            rendererView.IsVisible = visible;
            if (visible)
            {
                RequestRefresh();
            }
        }

        public void TakeScreenshot()
        {
            takeScreenshot = true;
            RequestRefresh();
        }

        protected virtual void OnDisplay(Rectangle rect)
        {
            if (Renderer == null || connectionFailed)
            {
                return;
            }
            controller.ScreenResolution = new Double2(rect.Width, rect.Height);
            lock (rendererView)
            {
                ClearScene(Color.Black);
                if (_texture != null)
                {
                    Renderer.RenderEquirectangularTexture(GetCurrentViewProjection(Double3.Zero), _texture, new Double4(0, 0, 0, 1));
                }
                panner.Tick();
            }
            if (takeScreenshot)
            {
                takeScreenshot = false;
                onScreenshotTaken?.Invoke(Renderer.BackbufferToJpeg());
            }
            if (IsLivestream || panner.IsMoving)
            {
                RequestRefresh();
            }
        }

        public void Dispose()
        {
            lock (rendererView)
            {
                _texture?.Dispose();
                _texture = null;
            }
        }

        /// <summary>
        /// The camera of a spherical view: at EyePos, turned by Heading (radians about the up
        /// axis, plus HeadingOffset; 0 looks along -Z) and Pitch (radians up, within ±90°).
        /// </summary>
        public class SphericalController : Camera
        {
            double _pitch;

            public double Heading { get; set; }
            public double HeadingOffset { get; set; }

            public double Pitch
            {
                get => _pitch;
                set => _pitch = Math.Max(-Math.PI / 2 + 0.001, Math.Min(Math.PI / 2 - 0.001, value));
            }

            public Double3 Direction
            {
                get
                {
                    double heading = Heading + HeadingOffset;
                    return new Double3(-Math.Sin(heading) * Math.Cos(Pitch), Math.Sin(Pitch), -Math.Cos(heading) * Math.Cos(Pitch));
                }
            }

            public override Double4x4 GetViewMatrix()
            {
                return GetViewMatrix(EyePos);
            }

            public Double4x4 GetViewMatrix(Double3 eye)
            {
                return Viewing.LookAt(eye, eye + Direction, new Double3(0, 1, 0));
            }
        }

        /// <summary>
        /// Turns the view's controller by drags; after a drag is released the last turn per frame
        /// goes on at Damping times the speed each frame until it is too small to see.
        /// </summary>
        protected class Panner
        {
            public const double Damping = 0.9;
            const double MinSpeed = 1e-4;

            readonly SphericalView _view;
            double _headingSpeed, _pitchSpeed;
            bool _dragging;

            public Panner(SphericalView view)
            {
                _view = view;
            }

            public bool IsMoving => !_dragging && (Math.Abs(_headingSpeed) > MinSpeed || Math.Abs(_pitchSpeed) > MinSpeed);

            /// <summary>
            /// A drag by dx, dy layout units: dragging right turns the view left, dragging down
            /// turns it up, as if the photo were moved by the finger.
            /// </summary>
            public void Pan(double dx, double dy)
            {
                _dragging = true;
                _headingSpeed = dx * RotationPerUnit;
                _pitchSpeed = dy * RotationPerUnit;
                Turn(_headingSpeed, _pitchSpeed);
            }

            public void Release()
            {
                _dragging = false;
                _view.RequestRefresh();
            }

            /// <summary>
            /// Once per frame: goes on turning after a released drag.
            /// </summary>
            public void Tick()
            {
                if (!IsMoving)
                {
                    return;
                }
                _headingSpeed *= Damping;
                _pitchSpeed *= Damping;
                Turn(_headingSpeed, _pitchSpeed);
            }

            void Turn(double heading, double pitch)
            {
                _view.controller.Heading += heading;
                _view.controller.Pitch += pitch;
                _view.RequestRefresh();
                _view.ControllerDirectionChanged?.Invoke(_view, _view.controller.GetViewDirection());
            }
        }
    }
}
