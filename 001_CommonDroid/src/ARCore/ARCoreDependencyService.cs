/*
 * Connects ARCore to the shared AR layer as the registered IAugmentedRealityService. Startup runs
 * IsARAvailable, which requests camera permission and then checks the install, followed by Init,
 * which creates and configures the session. After that, OnResume and OnPause follow the activity
 * lifecycle, and OnDisplay does the per-frame work. Each OnDisplay binds an external GL texture as
 * the camera feed if none is bound, updates the session and writes the tracked pose into the
 * Controller. Unless the mapper reports Mapping, it also forwards point clouds and the chosen
 * floor plane to the MappingUpdater, turning plane outlines into world-space triangle lists
 * through the controller's Phone2World transform.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Hardware.Camera2;
using Android.OS;
using Android.Util;
using Android.Views;
using Common.AR;
using Common.BimEngine;
using Common.Controls;
using Common.DependencyServices;
using Common.Droid.Controls;
using Common.Droid.GLRenderer;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;
using FFImageLoading;
using Google.AR.Core;
using Google.AR.Core.Exceptions;
using OpenTK.Graphics.ES20;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(Common.Droid.ARCore.ARCoreDependencyService))]
namespace Common.Droid.ARCore
{
    class ARCoreDependencyService : IAugmentedRealityService
    {
        /// <summary>
        /// Set only after Init succeeds and cleared by Stop; OnResume resumes the session only
        /// while it is true.
        /// </summary>
        private bool isReady;
        private int connectedTextureId;
        /// <summary>
        /// Zero is the sentinel for no camera texture; OnDisplay compares against it to know when
        /// to generate and bind a new one.
        /// </summary>
        private const int INVALID_TEXTURE_ID = 0;

        private AR.Controller controller;
        private AR.MappingUpdater mapping;

        private Session session;
        /// <summary>
        /// Becomes true once ARCore reports an install was requested; OnResume then reruns
        /// IsARAvailable, so RequestInstall is called again with userRequestedInstall false.
        /// </summary>
        private bool installRequested = false;
        private Action readyAction;
        private Action<AR.ARStatus> failAction;
        /// <summary>
        /// Built in Init from the back camera's sensor orientation and composed onto every camera
        /// pose in OnDisplay.
        /// </summary>
        private Pose DeviceToPhysical;
        private GLRenderer.GLTexture camtexture;
        private PointCloud lastPointCloud = null;
        /// <summary>
        /// Heights of the accepted floor candidates relative to the camera, lowest plane first;
        /// sent with arFloor to the mapper.
        /// </summary>
        private List<float> planeHeightsToCamera;

        /// <summary>
        /// currentFloor is the ARCore plane being followed; arFloor is the shared-layer copy
        /// refilled from it and replaced whenever currentFloor switches.
        /// </summary>
        private Plane currentFloor = null;
        private AR.ARPlane arFloor = null;

        /// <summary>
        /// Only the Installed result reports readiness; a declined install and any other Java
        /// exception both end in InstallARError.
        /// </summary>
        private void RequestInstall()
        {
            var activity = (ExtentedFormsAppCompatActivity)Xamarin.Forms.Forms.Context;

            try
            {
                var installStatus = ArCoreApk.Instance.RequestInstall(activity, !installRequested);
                if (installStatus == ArCoreApk.InstallStatus.Installed)
                {
                    //Success, create the AR session
                    readyAction?.Invoke();
                }
                else if (installStatus == ArCoreApk.InstallStatus.InstallRequested)
                {
                    //Ensures next invocation of requestInstall() will install, Note: This flag is a one shot
                    installRequested = true;
                }
            }
            catch (UnavailableUserDeclinedInstallationException)
            {
                failAction(AR.ARStatus.InstallARError);
            }
            catch (Java.Lang.Exception)
            {
                failAction(AR.ARStatus.InstallARError);
            }
        }

        public void IsSupported(Action<bool, string> callback)
        {
            // A transient result reschedules the same check after 200 ms and gives no callback
            // now; the callback fires from whichever call sees a settled supported or unsupported
            // result.
            var availability = ArCoreApk.Instance.CheckAvailability(Application.Context);

            if (availability.IsTransient)
            {
                new Handler().PostDelayed(() => IsSupported(callback), 200);
            }

            if (availability.IsSupported)
            {
                callback(true, null);
                return;
            }

            if (availability.IsUnsupported)
            {
                callback(false, null);
            }
        }

        /// <summary>
        /// Maps the display's current rotation to the shared UIRotation; any value outside the four
        /// known rotations stays None.
        /// </summary>
        public AR.UIRotation GetUIRotation()
        {
            AR.UIRotation result = AR.UIRotation.None;
            ExtentedFormsAppCompatActivity activity = (ExtentedFormsAppCompatActivity)Xamarin.Forms.Forms.Context;

            switch (activity.WindowManager.DefaultDisplay.Rotation)
            {
                case SurfaceOrientation.Rotation0:
                    result = AR.UIRotation.None;
                    break;
                case SurfaceOrientation.Rotation90:
                    result = AR.UIRotation.CW90;
                    break;
                case SurfaceOrientation.Rotation180:
                    result = AR.UIRotation.CW180;
                    break;
                case SurfaceOrientation.Rotation270:
                    result = AR.UIRotation.CW270;
                    break;
                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// The callbacks are stored first so OnResume can rerun this check; a denied camera
        /// permission ends with NoCameraFound before any install attempt.
        /// </summary>
        public async void IsARAvailable(Action ready, Action<AR.ARStatus> failed)
        {
            this.readyAction = ready;
            this.failAction = failed;

            var status = await PermissionUtil.RequestPermission(Common.DependencyServices.Permission.Camera);
            bool hasPermission = status;
            if (!hasPermission)
            {
                failed(AR.ARStatus.NoCameraFound);
                return;
            }

            RequestInstall();
        }

        /// <summary>
        /// Must succeed before OnResume will resume the session. Returns false with NoCameraFound
        /// when camera permission is missing, or InitError when creating the Session throws.
        /// </summary>
        public bool Init(AR.Controller controller, AR.MappingUpdater mapping, Action<AR.ARStatus> message)
        {
            this.controller = controller;
            this.mapping = mapping;

            if (AndroidX.Core.Content.ContextCompat.CheckSelfPermission(Application.Context, Android.Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted)
            {
                message(AR.ARStatus.NoCameraFound);
                return false;
            }

            Java.Lang.Exception exception = null;
            string message2 = null;

            try
            {
                session = new Session(Application.Context);
                if (session == null)
                {
                    message(AR.ARStatus.InitError);
                    return false;
                }
            }
            catch (UnavailableArcoreNotInstalledException e)
            {
                message2 = "Please install ARCore";
                exception = e;
            }
            catch (UnavailableApkTooOldException e)
            {
                message2 = "Please update ARCore";
                exception = e;
            }
            catch (UnavailableSdkTooOldException e)
            {
                message2 = "Please update this app";
                exception = e;
            }
            catch (Java.Lang.Exception e)
            {
                message2 = "This device does not support AR";
                exception = e;
            }

            // Any caught exception leaves message2 set, so every session creation failure ends
            // here with InitError.
            if (message2 != null)
            {
                message(AR.ARStatus.InitError);
                return false;
            }

            var config = new Config(session);
            // Blocking mode makes session.Update wait for a new camera frame, so each OnDisplay
            // call works on a fresh frame.
            config.SetUpdateMode(Config.UpdateMode.Blocking);
            // Only horizontal planes are detected, which is what the floor selection in OnDisplay
            // consumes.
            config.SetPlaneFindingMode(Config.PlaneFindingMode.Horizontal);
            config.SetLightEstimationMode(Config.LightEstimationMode.Disabled);
            config.SetCloudAnchorMode(Config.CloudAnchorMode.Disabled);
            session.Configure(config);

            // The quaternion (0, 0, root 0.5, root 0.5) is a 90 degree turn about Z; interpolating
            // from identity by orientation/90 scales it. For example, a sensor orientation of 90
            // gives t = 1 and the full turn, while 0 gives identity.
            DeviceToPhysical = Pose.MakeInterpolated(Pose.Identity, Pose.MakeRotation(0, 0, (float)Math.Sqrt(.5), (float)Math.Sqrt(.5)),
                GetSensorOrientation() / 90F);

            isReady = true;
            return true;
        }

        /// <summary>
        /// Clears isReady, so Init must run again before OnResume will resume a session.
        /// </summary>
        public void Stop()
        {
            isReady = false;

            connectedTextureId = INVALID_TEXTURE_ID;
            camtexture?.Dispose();
            camtexture = null;

            session?.Dispose();
            session = null;
        }

        /// <summary>
        /// ClearPlanes
        /// </summary>
        public void Restart()
        {
            // Dropping the followed floor makes the next floor update pick the lowest candidate
            // afresh and create a new ARPlane for it.
            if (currentFloor != null)
            {
                currentFloor.Dispose();
                currentFloor = null;
            }
        }

        /// <summary>
        /// OnResume
        /// </summary>
        public void OnResume()
        {
            // With no session, a pending install request means the user is back from the ARCore
            // install flow, so availability is checked again; otherwise nothing happens.
            if (session == null)
            {
                if (installRequested)
                {
                    IsARAvailable(readyAction, failAction);
                }

                return;
            }

            if (isReady)
            {
                session.Resume();
            }
        }

        /// <summary>
        /// OnPause
        /// </summary>
        public void OnPause()
        {
            // Resetting the id forces OnDisplay to generate and bind a new camera texture after
            // resume.
            if (connectedTextureId != INVALID_TEXTURE_ID)
            {
                connectedTextureId = INVALID_TEXTURE_ID;

                if (camtexture != null)
                {
                    camtexture.Dispose();
                    camtexture = null;
                }
            }

            if (session != null)
            {
                session.Pause();
            }
        }

        /// <summary>
        /// Needs a current GL context because it may generate a GL texture. Returns null without a
        /// session; otherwise it returns the camera texture, even when frame processing throws.
        /// </summary>
        public Texture OnDisplay(Xamarin.Forms.Rectangle rect)
        {
            if (session == null)
            {
                return null;
            }

            if (connectedTextureId == INVALID_TEXTURE_ID)
            {
                // On first use, or after a pause or stop, a fresh external OES texture is created
                // and handed to ARCore as the camera image target.
                connectedTextureId = GL.GenTexture();
                camtexture = new GLTexture(connectedTextureId,
                       1920, 1080, "ar camera", TextureTarget.TextureExternalOes);

                session.SetCameraTextureName(connectedTextureId);

                try
                {
                    Frame frame = session.Update();
                    var camera = frame.Camera;
                    float[] project44 = new float[16];
                    camera.GetProjectionMatrix(project44, 0, 0.10f, 200F);

                    // Element 5 is 1/tan(vfov/2) and element 0 is 1/tan(hfov/2), so each FOV is
                    // 2·atan(1/entry); their ratio is the aspect, e.g. 1.78 / 1.0 gives 1.78.
                    this.controller.BaseVFOV = 2 * Math.Atan(1 / project44[5]);
                    this.controller.BaseHFOV = 2 * Math.Atan(1 / project44[0]);
                    this.controller.CamAspect = project44[5] / project44[0];

                    Double4x4 projMat = controller.GetProjectionMatrix(controller.CamAspect);

                    Double4x4 projFix = new Double4x4(1, 0, project44[8] * 0, 0,
                                                    0, 1, project44[9] * 0, 0,
                         project44[8], project44[9], 1, 0,
                         0, 0, 0, 1);
                }
                catch (System.Exception e)
                {
                    // If this first update fails, the texture is returned without a pose update;
                    // the setup is not retried because connectedTextureId is already set.
                    return camtexture;
                }
            }

            try
            {
                Frame frame = session.Update();
                var camera = frame.Camera;

                // Composing with DeviceToPhysical applies the sensor-orientation turn before the
                // pose reaches the controller and the plane filtering.
                Pose pose = camera.Pose.Compose(DeviceToPhysical);

                // Only poses from a tracking camera update the controller, so it keeps its last
                // pose while tracking is lost.
                if (camera.TrackingState == TrackingState.Tracking)
                {
                    ReceivePose(pose, controller);
                }

                // Point clouds and planes are gathered only while the mapper is not in its Mapping
                // state and tracking is not paused.
                if (mapping.GetStatus() != MappingStatus.Mapping && camera.TrackingState != TrackingState.Paused)
                {
                    // The clone pairs the point cloud with this frame's pose rather than whatever
                    // the controller holds when the mapper reads it.
                    var controllerSnapshot = controller.Clone();
                    PointCloud pointCloud = frame.AcquirePointCloud();

                    // A cloud equal to the last one is not resent.
                    if (lastPointCloud == null ||
                        lastPointCloud.Equals(pointCloud) == false)
                    {
                        lastPointCloud = pointCloud;

                        // Limit is the float count; ARCore stores each point as x, y, z and
                        // confidence, so pbLength / 4 is the point count and more than 3 floats
                        // means at least one point.
                        int pbLength = pointCloud.Points.Limit();

                        if (pbLength > 3)
                        {
                            float[] points = new float[pbLength];
                            pointCloud.Points.Rewind();
                            pointCloud.Points.Get(points, 0, pbLength);

                            // The mapper gets a point count plus a callback that fills the shared
                            // pointbuffer. When the buffer is too small it grows with 500 spare
                            // floats, e.g. 400 floats against the initial 16 gives 900. The
                            // timestamp is in nanoseconds, so dividing by 10^9 gives whole
                            // seconds.
                            mapping.ReceivePointCloudData(controllerSnapshot,
                                                          pbLength / 4,
                                                          () =>
                                                          {
                                                              if (pointbuffer.Length < pbLength)
                                                              {
                                                                  pointbuffer = new float[pbLength + 500];
                                                              }
                                                              Array.Copy(points, pointbuffer, pbLength);

                                                              return pointbuffer;
                                                          },
                                                          pointCloud.Timestamp / 1000000000);
                        }
                    }

                    pointCloud.Release();

                    if (session != null)
                    {
                        List<Plane> planes = new List<Plane>();
                        // Collects every Plane trackable in any tracking state; the tracking and
                        // shape checks happen in UpdateFloorParameters.
                        foreach (var t in session.GetAllTrackables(Java.Lang.Class.FromType(typeof(Plane))))
                        {
                            Plane plane = (Plane)t;
                            planes.Add(plane);
                        }

                        int floors = planes.Where(p => p.GetType() ==Plane.Type.HorizontalUpwardFacing).Count();
                        int walls = planes.Where(p => p.GetType() == Plane.Type.Vertical).Count();

                        // Only upward-facing planes are candidates; when a floor is chosen,
                        // arFloor and the candidate heights go to the mapper.
                        if (UpdateFloorParameters(planes.Where(p=>p.GetType()== Plane.Type.HorizontalUpwardFacing), pose))
                        {
                            mapping.ReceiveFloorData(arFloor, planeHeightsToCamera);
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }

            return camtexture;
        }

        /// <summary>
        /// Chooses the floor among tracked, non-subsumed upward planes and refreshes arFloor from
        /// it. Returns false when none qualifies, emptying the old floor's triangles.
        /// </summary>
        private bool UpdateFloorParameters(IEnumerable<Plane> planes, Pose poseAtTime)
        {
            if (planes == null || planes.Count() < 1 ||
                 planes.Any(p => p.TrackingState == TrackingState.Tracking) == false ||
                 planes.Any(p => p.GetType() == Plane.Type.HorizontalUpwardFacing) == false)
            {
                return false;
            }

            var floors = new List<Plane>();
            foreach (var plane in planes)
            {
                if (plane.TrackingState == TrackingState.Tracking &&
                    plane.SubsumedBy == null && plane.GetType() == Plane.Type.HorizontalUpwardFacing)
                {
                    var pose = plane.CenterPose;
                    float[] normal = pose.GetYAxis();

                    // Dot product of (camera minus plane center) with the plane normal; a negative
                    // value means the camera is beneath the plane, so that plane cannot be the
                    // floor.
                    float dot = (poseAtTime.Tx() - pose.Tx()) * normal[0]
                        + (poseAtTime.Ty() - pose.Ty()) * normal[1]
                        + (poseAtTime.Tz() - pose.Tz()) * normal[2];
                    // Also drops planes whose center height exceeds 2.5 m in magnitude and those
                    // with an extent product under 0.5, e.g. 0.6 by 0.8 gives 0.48 and is
                    // rejected.
                    if (dot < 0 || Math.Abs(plane.CenterPose.Ty()) > 2.5 ||
                        plane.ExtentX * plane.ExtentZ < 0.50)
                    {
                        continue;
                    }

                    floors.Add(plane);
                }
            }

            // Ascending by height, so the lowest remaining plane comes first.
            floors.Sort((x, y) => { return x.CenterPose.Ty().CompareTo(y.CenterPose.Ty()); });

            // Negative values are planes below the camera, e.g. a plane at y = -1.2 with the
            // camera at 0.3 gives -1.5.
            planeHeightsToCamera = floors.Select(f => f.CenterPose.Ty() - poseAtTime.Ty()).ToList();

            Plane floor = floors.FirstOrDefault();
            if (floor == null || floor.TrackingState != TrackingState.Tracking)
            {
                if (arFloor != null)
                {
                    // The list is cleared under its own lock, keeping the ARPlane object but
                    // leaving it with no outline.
                    lock (arFloor.BoundaryTriangles)
                    {
                        arFloor.BoundaryTriangles.Clear();
                    }
                }
                return false;
            }

            // Discard the current floor when it is no longer tracked
            if (currentFloor!=null && currentFloor.TrackingState != TrackingState.Tracking)
            {
                currentFloor.Dispose();
                currentFloor = null;
            }

            // Take the candidate when there is no floor yet or it lies lower than the current one
            if (currentFloor == null || (!currentFloor.Equals(floor) &&
                currentFloor.CenterPose.Ty() > floor.CenterPose.Ty()))
            {
                // A switch also creates a new ARPlane, so the mapper receives a distinct object
                // for the new floor.
                currentFloor = floor;
                arFloor = new AR.ARPlane();
            }

            // Runs on every successful call, so arFloor follows changes in the current floor's
            // polygon even without a switch.
            UpdatePlaneParameters(currentFloor, arFloor);
            return true;
        }

        /// <summary>
        /// Uses the same filtering as the floor path but for vertical planes, with no position or
        /// size checks; walls is rebuilt with a new ARPlane per plane.
        /// </summary>
        private bool UpdateWallParameters(IEnumerable<Plane> planes, Pose poseAtTime)
        {
            if (planes == null || planes.Count() < 1 ||
                 planes.Any(p => p.TrackingState == TrackingState.Tracking) == false ||
                 planes.Any(p => p.GetType() == Plane.Type.Vertical) == false)
            {
                return false;
            }

            var verticals = new List<Plane>();
            foreach (var plane in planes)
            {
                if (plane.TrackingState == TrackingState.Tracking &&
                    plane.SubsumedBy == null && plane.GetType() == Plane.Type.Vertical)
                {
                    verticals.Add(plane);
                }
            }

            if (verticals.Count < 1)
            {
                return false;
            }

            walls.Clear();
            foreach (var plane in verticals)
            {
                var arPlane = new AR.ARPlane();
                UpdatePlaneParameters(plane, arPlane);
                walls.Add(arPlane);
            }

            return true;
        }

        /// <summary>
        /// Reused by the point-cloud callback and only ever replaced by a larger array.
        /// </summary>
        private float[] pointbuffer = new float[16];
        private List<AR.ARPlane> walls = new List<AR.ARPlane>();

        /// <summary>
        /// Fills an ARPlane with world-space center, extents, boundary triangles and normal; a
        /// plane without a polygon gets only the center and extents.
        /// </summary>
        private void UpdatePlaneParameters(Plane plane, AR.ARPlane arPlane)
        {
            var pose = plane.CenterPose;

            arPlane.Center = controller.Phone2World().TransformCoordinate(
            new Double3(pose.Tx(), pose.Ty(), pose.Tz()));

            arPlane.Extents = new Double2(plane.ExtentX, plane.ExtentZ);

            RalsaRo.Geometry3D.Float4x4 plane2World = new RalsaRo.Geometry3D.Float4x4(controller.Phone2World());

            var pb = plane.Polygon;

            if (pb == null)
            {
                return;
            }

            lock (arPlane)
            {
                pb.Rewind();
                var boundary_world = new List<Float3>();
                var center = arPlane.Center.ToFloat3();
                Float3 p = Float3.Zero;

                while (pb.HasRemaining)
                {
                    // The polygon buffer holds x, z pairs in the plane's local frame with y = 0;
                    // CenterPose maps them to ARCore space and Phone2World to the shared world
                    // space.
                    float pX = pb.Get();
                    float pZ = pb.Get();

                    float[] xyzw = plane.CenterPose.TransformPoint(new float[] { pX, 0, pZ });
                    p = plane2World.TransformCoordinate(new Float3(xyzw[0], xyzw[1], xyzw[2]));

                    // Each vertex after the first is added twice, so the list reads as triples of
                    // previous vertex, center and next vertex, a fan around the center.
                    if (boundary_world.Count > 0)
                        boundary_world.Add(p);

                    boundary_world.Add(p);
                    boundary_world.Add(center);
                }

                // These appends and the first vertex added at the end close the fan back to the
                // starting vertex.
                boundary_world.Add(p);
                boundary_world.Add(p);
                boundary_world.Add(center);

                boundary_world.Add(boundary_world.First());

                arPlane.BoundaryTriangles = boundary_world;

                var first = boundary_world.First().ToDouble3();
                // Picks a boundary vertex about a quarter of the way round; with 8 vertices the
                // list has 27 entries, (27-1)/3/4 = 2, and index 6 holds the third vertex.
                var o = (boundary_world.Count - 1) / 3 / 4;

                var planePt1 = boundary_world[o * 3].ToDouble3();
                var pointOnPlane = arPlane.Center;

                var Edge1 = pointOnPlane - first;
                var Edge2 = pointOnPlane - planePt1;

                // Crosses the vectors from the first vertex and from the picked vertex to the
                // center; the normal's sign follows the polygon's winding.
                arPlane.Normal = Double3.Cross(Edge1, Edge2).Normalize();
            }
        }

        /// <summary>
        /// Copies translation and quaternion into the controller's API fields; null arguments are
        /// ignored.
        /// </summary>
        private static void ReceivePose(Pose pose, AR.Controller target)
        {
            if (pose == null || target == null)
            {
                return;
            }

            target.APITranslation = new Double3(pose.Tx(), pose.Ty(), pose.Tz());
            target.APIQuaternion = new Double4(pose.Qx(), pose.Qy(), pose.Qz(), pose.Qw());
        }

        /// <summary>
        /// Returns the sensor orientation, in degrees, of the first back-facing camera found, or 0
        /// when there is no camera manager or no back camera.
        /// </summary>
        private static int GetSensorOrientation()
        {
            CameraManager manager = Application.Context.GetSystemService(Context.CameraService) as CameraManager;

            if (manager != null)
            {
                String[] cameraIds = manager.GetCameraIdList();
                foreach (String cameraId in cameraIds)
                {
                    var value = manager.GetCameraCharacteristics(cameraId).
                    Get(CameraCharacteristics.LensFacing);
                    if (value != null && int.TryParse(value.ToString(), out int result) && result == (int)LensFacing.Back)
                    {
                        return (int)manager.GetCameraCharacteristics(cameraId).Get(CameraCharacteristics.SensorOrientation);
                    }
                }
            }
            return 0;
        }
    }
}
