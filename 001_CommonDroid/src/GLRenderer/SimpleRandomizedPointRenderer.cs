/*
 * Draws points from a buffer of random coordinates that is created and uploaded once in the
 * constructor. Render binds that buffer with the view and projection of a controller whose eye is
 * fixed at the origin, so the camera argument's position plays no part.
 */
using System;
using System.Linq;
using System.Numerics;
using Common.AR;
using Common.BimEngine;
using RalsaRo.Extensions;
using OpenTK.Graphics.ES20;

namespace Common.Droid.GLRenderer
{
	class SimpleRandomizedPointRenderer
	{
	    private int ShaderProgramHandle;

	    private int BufferHandle;

	    public SimpleRandomizedPointRenderer()
        {
            ShaderProgramHandle = GLHelper.CreateProgram("randomizedPoints.vert", null, "randomizedPoints.frag", true, new[] { "aPosition" });

            var rand = new Random();
            int pointsCount = 10000;

            // Three floats per point at four bytes each, so the byte array holds 120000 bytes.
            float[] points = new float[pointsCount * 3];
            byte[] bytes = new byte[pointsCount * 3 * 4];

            Enumerable.Range(0, pointsCount * 3).ToList().ForEach(i => {
                // NextDouble gives 0 to 1, so scaling by 200 and shifting by 100 yields -100 to
                // 100.
                points[i] = (float)rand.NextDouble() * 200 - 100;
            });

            GL.GenBuffers(1, out BufferHandle);
            Buffer.BlockCopy(points, 0, bytes, 0, (pointsCount * 4));
            GL.BindBuffer(BufferTarget.ArrayBuffer, BufferHandle);
            unsafe
            {
                fixed (byte* pBytes = bytes)
                {
                    GL.BufferData(BufferTarget.ArrayBuffer, new IntPtr((bytes.Length)), new IntPtr(pBytes), BufferUsage.StaticDraw);
                }
            }
            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
        }

        public void Render(Camera camera)
        {
            GL.DepthMask(true);
            GL.ColorMask(true, true, true, true);

            GL.Enable(EnableCap.DepthTest);
            GL.Disable(EnableCap.Blend);

            GL.Disable(EnableCap.CullFace);
            GL.Disable(EnableCap.StencilTest);

            GL.UseProgram(ShaderProgramHandle);

            // No world transform is applied; the matrix is the zero-eye controller's view times
            // its projection.
            var view = new ZeroLocatedController();

            var vm = view.GetViewMatrix().ToMatrix();
            var pm = view.GetProjectionMatrix().ToMatrix();

            var worldViewProjection = (view.GetViewMatrix() * view.GetProjectionMatrix()).ToMatrix();
            
            GL.UniformMatrix4(GL.GetUniformLocation(ShaderProgramHandle, "uWorldViewProjectionMatrix"), false, ref worldViewProjection);

            GL.BindBuffer(BufferTarget.ArrayBuffer, BufferHandle);
            // Three non-normalized floats per vertex, tightly packed, matching the upload layout.
            GL.VertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, 0, IntPtr.Zero);
            GL.EnableVertexAttribArray(0);

            GL.DrawArrays(BeginMode.Points, 0, 6);

            GL.DisableVertexAttribArray(0);
            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
        }

        private class ZeroLocatedController : Controller
        {
            /// <summary>
            /// Pins the eye at the origin and ignores assignments.
            /// </summary>
            public override RalsaRo.Geometry3D.Double3 EyePos { get => RalsaRo.Geometry3D.Double3.Zero; set { } }
        }
    }
}
