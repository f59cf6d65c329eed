using System;
using System.Collections.Generic;
using System.Linq;
using RalsaRo.Geometry3D;

namespace Common.AR
{
    /// <summary>
    /// Collects what the AR tracking sees for matching the surroundings to the model: the latest
    /// point clouds (in world space, with the camera pose they were taken with) and the floor.
    /// While a match runs (Mapping) no new data is taken.
    /// </summary>
    public class MappingUpdater
    {
        /// <summary>
        /// Points kept at most; older clouds are dropped first.
        /// </summary>
        public const int MaxPoints = 20000;

        /// <summary>
        /// Points below this tracking confidence are ignored.
        /// </summary>
        public const float MinConfidence = 0.3f;

        readonly object _lock = new object();
        readonly LinkedList<(long timestamp, Controller camera, List<Double3> points)> _clouds = new LinkedList<(long, Controller, List<Double3>)>();

        public MappingStatus Status { get; set; } = MappingStatus.Collecting;

        public ARPlane Floor { get; private set; }

        /// <summary>
        /// Heights of the candidate floors relative to the camera when the floor was taken.
        /// </summary>
        public List<float> FloorHeightsToCamera { get; private set; } = new List<float>();

        public MappingStatus GetStatus()
        {
            return Status;
        }

        /// <summary>
        /// Takes a point cloud of count points; getPoints returns them as x, y, z, confidence.
        /// </summary>
        public void ReceivePointCloudData(Controller camera, int count, Func<float[]> getPoints, long timestamp)
        {
            if (Status == MappingStatus.Mapping || count <= 0)
            {
                return;
            }

            var raw = getPoints();
            var points = new List<Double3>(count);
            for (int i = 0; i < count && i * 4 + 3 < raw.Length; i++)
            {
                if (raw[i * 4 + 3] >= MinConfidence)
                {
                    points.Add(new Double3(raw[i * 4], raw[i * 4 + 1], raw[i * 4 + 2]));
                }
            }

            lock (_lock)
            {
                _clouds.AddLast((timestamp, camera, points));
                while (_clouds.Sum(c => c.points.Count) > MaxPoints && _clouds.Count > 1)
                {
                    _clouds.RemoveFirst();
                }
            }
        }

        public void ReceiveFloorData(ARPlane floor, List<float> heightsToCamera)
        {
            if (Status == MappingStatus.Mapping)
            {
                return;
            }
            lock (_lock)
            {
                Floor = floor;
                FloorHeightsToCamera = heightsToCamera?.ToList() ?? new List<float>();
            }
        }

        /// <summary>
        /// All points collected so far, oldest first.
        /// </summary>
        public List<Double3> GetPoints()
        {
            lock (_lock)
            {
                return _clouds.SelectMany(c => c.points).ToList();
            }
        }
    }
}
