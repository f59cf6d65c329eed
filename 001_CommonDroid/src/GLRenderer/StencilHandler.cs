using System;
using System.Collections.Generic;
using System.Linq;
using Common.DependencyServices;
using Common.Overlay;
using RalsaRo.Geometry2D;
using OpenTK.Graphics.ES20;
using TileEngine.Core;

namespace Common.Droid.GLRenderer
{
	/// <summary>
	/// Writes the triangulated zones into the stencil buffer as 1 so that later drawing in the
	/// frame lands only inside them; the vertex buffer holds every zone's triangles back to back in
	/// list order.
	/// </summary>
	public class StencilHandler : IDisposable
	{
		private bool IsReady
		{
			get
			{
				// Draw does nothing unless the stencil test is already enabled by the caller and
				// at least one zone is set; an empty or null list leaves all GL state untouched.
				return GL.IsEnabled(EnableCap.StencilTest) && _PolygonOverlayElements != null && _PolygonOverlayElements.Count > 0;
			}
		}

		private readonly int ProgramId;

		private readonly uint VBO;

		private List<PolygonOverlayElement> _PolygonOverlayElements;
		public List<PolygonOverlayElement> PolygonOverlayElements
		{
			set
			{
				_PolygonOverlayElements = value;

				var vData = new List<float>();
				// Two floats per vertex, X then Y, so the buffer size is Count * 4 bytes per
				// float; 3 zones of 6, 3 and 12 vertices give 21 vertices, 42 floats, 168 bytes.
				var triangleVertices = _PolygonOverlayElements.SelectMany(p => p.TriangleVertices).ToList();
				foreach (var t in triangleVertices)
				{
					vData.Add((float)t.X);
					vData.Add((float)t.Y);
				}

				GL.BindBuffer(BufferTarget.ArrayBuffer, VBO);
				// The setter uploads immediately, so it must run with the GL context current and
				// after the buffer is generated; a null value throws here.
				GL.BufferData(BufferTarget.ArrayBuffer, new IntPtr(vData.Count * 4), vData.ToArray(), BufferUsage.StaticDraw);
			}
		}

		public Drawing2DInfo DrawingInfo;

		public StencilHandler()
		{			
			GL.GenBuffers(1, out VBO);

			var shaderString = GLHelper.GetEmbeddedResourceString(typeof(GLHelper).Assembly, "dc2SharedShaderCode.vert");
			ProgramId = GLHelper.CreateProgram("stencil.vert", "stencil.frag", true, new[] { "Position" }, "#version 300 es\n" + shaderString);
		}

		~StencilHandler()
		{
			Dispose();
		}

		public void Draw()
		{
			if (!IsReady)
				return;

			// Clears all stencil values to 0.
			GL.StencilMask(255);
			GL.Clear(ClearBufferMask.StencilBufferBit);

			// Enable vertex array
			GL.EnableVertexAttribArray(0);

			// Disables writing to the depth buffer. No matter
			// what is written, it is always discarded.
			GL.DepthMask(false);

			// Disables writing to the RGBA buffers. No matter
			// what is written, only the stencil values change.
			GL.ColorMask(false, false, false, false);

			// Use our shader program
			GL.UseProgram(ProgramId);

			// For every fragment shader run, set the stencil
			// value to 1.
			GL.StencilFunc(StencilFunction.Always, 1, 255);

			// Telling the GPU how to change the stencil value.
			// 1st argument - What to do if the stencil test fails
			// 2nd argument - What to do if the depth test fails
			// 3rd argument - What to do if both tests pass
			//
			// (KeepValues, KeepValues, Replace value)
			GL.StencilOp(StencilOp.Keep, StencilOp.Keep, StencilOp.Replace);

			// Disabling the depth test so that every
			// polygon writes to the stencil buffer
			GL.Disable(EnableCap.DepthTest);

			// Translate and scale all of the vertices into NDC.
			int first = 0;
			// Each zone gets its own projection uniform, so zones are drawn one call at a time,
			// with first advancing by the previous zones' vertex counts to match the packed buffer
			// order.
			foreach (var zone in _PolygonOverlayElements)
			{
				// Every drawn zone is marked not visible.
				zone.Visible = false;

				SetProjectionMatrix(zone);
				GL.BindBuffer(BufferTarget.ArrayBuffer, VBO);
				GL.VertexAttribPointer(0, 2, VertexAttribPointerType.Float, false, 0, IntPtr.Zero);
				GL.DrawArrays(BeginMode.Triangles, first, zone.TriangleVertices.Count);

				first += zone.TriangleVertices.Count;
			}

			// **TL;DR** This step sets up the environment
			// so that stuff can be drawn inside our
			// stenciled outline.
			//
			// First argument is the condition that lets something be drawn.
			// We're saying "if the stencil value == 1, allow the
			// fragment shader to produce a pixel"
			GL.StencilFunc(StencilFunction.Equal, 1, 255);

			// Now that we're done writing to the stencil buffer,
			// we don't need to write to it again for
			// the rest of the frame. So disable it.
			GL.StencilMask(0);

			// Put back the mode to the depth buffer being writeable and
			// the color buffer as well
			GL.DepthMask(true);
			GL.ColorMask(true, true, true, true);
		}

		private void SetProjectionMatrix(PolygonOverlayElement zone)
		{
			if (_PolygonOverlayElements == null)
				return;

			var viewport = new int[4];
			GL.GetInteger(GetPName.Viewport, viewport);

			// Viewport size is scaled by PixelScale before computing the transform; e.g. a 1080 by
			// 1920 viewport at scale 0.5 gives 540 by 960.
			var width = (int)(viewport[2] * DrawingInfo.PixelScale);
			var height = (int)(viewport[3] * DrawingInfo.PixelScale);

			var projection = TileRender.ComputeOverlayElementTransform(zone, DrawingInfo.MapSpaceBBox, DrawingInfo.ZoomLevel,
				width, height);

			// Uniform location is looked up each call; the program must already be in use, which
			// Draw sets before the loop.
			GL.UniformMatrix3(GL.GetUniformLocation(ProgramId, "ViewProjection"), 1, false, projection.ToArray());			
		}
		
		public void UpdateDrawingInfo(Drawing2DInfo info)
		{
			DrawingInfo = info;
		}

		public void Dispose()
		{
			_PolygonOverlayElements?.Clear();
			_PolygonOverlayElements = null;

			// Disabling the stencil test makes IsReady false, so any later Draw is skipped; this
			// also runs from the finalizer, possibly without a current GL context.
			GL.Disable(EnableCap.StencilTest);

			GL.DeleteBuffers(1, new[] { VBO });
			GL.DeleteProgram(ProgramId);
		}
	}
}
