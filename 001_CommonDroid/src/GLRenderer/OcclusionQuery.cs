/*
 * Wraps one AnySamplesPassed query that tells whether anything drawn between BeginQuery and
 * EndQuery passed the depth test. Each BeginQuery generates a fresh query object. Callers poll
 * HasResult, then DrewPixels reads the answer and deletes the object; Delete discards a query
 * whose result is not wanted.
 */
using RalsaRo.Geometry3D;
using OpenTK.Graphics.ES30;
using SharpFormsMintComponents;
using Vector3 = System.Numerics.Vector3;
using BimServer.Rendering;

namespace Common.Droid.GLRenderer
{
    class OcclusionQuery
    {
        int QueryHandle;

        internal bool IsBoxQuery;

        internal SlimNode SlimNode;

        internal void BeginQuery()
        {
            GL.GenQueries(1, out int queryHandle);
            GL.BeginQuery(QueryTarget.AnySamplesPassed, queryHandle);
            QueryHandle = queryHandle;
        }

        internal void EndQuery()
        {
            GL.EndQuery(QueryTarget.AnySamplesPassed);
        }

        internal bool HasResult()
        {
            GL.GetQueryObject(QueryHandle, GetQueryObjectParam.QueryResultAvailable, out int available);
            return available > 0;
        }

        /// <summary>
        /// If this returns true, the object passed depth test (i.e. was drawn)
        /// </summary>
        /// <returns></returns>
        internal bool DrewPixels()
        {
            // Reading QueryResult waits for the GPU when the result is not yet available, which
            // polling HasResult first avoids.
            GL.GetQueryObject(QueryHandle, GetQueryObjectParam.QueryResult, out int samples);
            GL.DeleteQueries(1, ref QueryHandle);
            return samples > 0;
        }

        internal void Delete()
        {
            GL.DeleteQueries(1, ref QueryHandle);
        }
    }
}
