/*
 * Draws a point cloud progressively into an offscreen render target, then resolves that target to
 * the default framebuffer. Point data reaches GL buffers through a queue that Render drains a few
 * items per frame. Buffer deletions are queued the same way, so GL calls run inside the rendering
 * context. Each Render call walks the nodes in score order, culls them against a widened frustum
 * and skips nodes already drawn since the last clear. It spends a point budget from the shared
 * progressive state, and the resolve pass is picked from the last color mode bound and the GL ES
 * version.
 */
using System;
using System.Collections.Generic;
using BimServer.Rendering;
using BimServer.Rendering.PointClouds;
using Common.BimEngine;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;
using Common.DependencyServices;
using OpenTK;
using OpenTK.Graphics.ES20;
using Common.AR;
using RalsaRo.Extensions;
using GLTexture = Common.Droid.GLRenderer.GLTexture;

namespace Common.Droid.GLRenderer
{
	class PointCloudRenderer : IPointRenderer, IDisposable
	{
		private IOpenGlRenderer Renderer;
		private RenderTarget RenderTarget;

		private ColoredMesh2DRenderer MeshRenderer = new ColoredMesh2DRenderer();

		/// <summary>
		/// Read from the shared renderer's flag; it selects ES3 render targets with a sampleable
		/// depth texture and enables the EDL resolve pass.
		/// </summary>
		private bool ES30Available => Common.Droid.GLRenderer.Renderer.GLES3;


		private int ShaderProgramHandleRGB;
		private int ShaderProgramHandleSingleColor;
		private int ShaderProgramHandleColorless;

		private ResolvePassRenderProgram ResolvePassRenderer;
		private ResolvePassRenderProgram EDLResolveRenderer;
		private ResolvePassRenderProgram QuadResolveRenderer;

		private GPUPointCloudDataManager GPUDataManager = new GPUPointCloudDataManager();

		/// <summary>
		/// Bumped each time the target is cleared; nodes stamped with the current value are
		/// skipped, so later progressive passes only add nodes not yet drawn into this image.
		/// </summary>
		private ulong CurrentRenderingTimestamp = 0;

		private Colored2DMeshGPU BackgroundGPUTexture;
		private Colored2DMesh BackgroundCPUMesh;

		/// <summary>
		/// Starts at -1 so that the first call with any other alpha uploads uAlpha.
		/// </summary>
		private float Alpha = -1f;

		public PointCloudRenderer(IOpenGlRenderer renderer)
		{
			Renderer = renderer;
			// A 1x1 placeholder; Render replaces it as soon as the camera resolution differs from
			// it.
			RenderTarget = RecreateRenderTarget(1, 1);

			ShaderProgramHandleRGB = GLHelper.CreateProgram("es20_rgb.vert", null, "es20.frag", true, new[] { "aPosition", "aColor" });
			ShaderProgramHandleSingleColor = GLHelper.CreateProgram("es20_single_color.vert", null, "es20.frag", true, new[] { "aPosition", "aColor" });
			ShaderProgramHandleColorless = GLHelper.CreateProgram("es20_colorless.vert", null, "es20.frag", true, new[] { "aPosition" });

			QuadResolveRenderer = new QuadResolvePass();
			if (ES30Available)
			{
				// Left null without ES3; Render only selects it when ES3 is available.
				EDLResolveRenderer = new EDLResolvePass();
			}
		}

		private RenderTarget RecreateRenderTarget(int width, int height, RenderTarget oldRT = null)
		{
			if (oldRT != null)
			{
				oldRT.Dispose();
			}

			RenderTarget rt;

			if (ES30Available)
			{
				rt = new RenderTargetES30(width, height, TextureMinFilter.Linear, TextureMagFilter.Linear);
			}
			else
			{
				rt = new RenderTargetES20(width, height);
			}
			return rt;
		}

		/// <summary>
		/// Uploads are always deferred: the delayed path queues the bytes for the render thread.
		/// </summary>
		public GPUBuffer GPULoaderFunction(byte[] bytes, int length, int pointCount)
		{
			return GPULoaderFunctionDelayed(bytes, length, pointCount);
		}

		/// <summary>
		/// Uploads immediately, so a GL context must be current; its GPUPoints gets an empty
		/// deletion callback, so nothing is queued for deletion by it.
		/// </summary>
		public GPUBuffer GPULoaderFunctionDirect(byte[] bytes, int length, int pointCount)
		{
			var gpuBuffer = new GPUPoints(x => {});

			var buf = new GPUBuffer
			{
				Buffer = gpuBuffer,
				PointCount = pointCount
			};

			var handles = new int[2];
			GL.GenBuffers(2, out handles[0]);
			gpuBuffer.PositionBufferIndex = handles[0];
			gpuBuffer.ColorBufferIndex = handles[1];

			GL.BindBuffer(BufferTarget.ArrayBuffer, gpuBuffer.PositionBufferIndex);

			unsafe
			{
				fixed (byte* pBytes = bytes)
				{
					// Positions occupy the first 6 bytes per point, three unsigned shorts,
					// matching the attribute layout used when drawing.
					GL.BufferData(BufferTarget.ArrayBuffer, new IntPtr(buf.PointCount * 3 * 2), new IntPtr(pBytes), BufferUsage.StaticDraw);
					GLHelper.GLErrorCheck();
				}
			}

			// Whatever follows the positions is color, split evenly per point; for 100 points and
			// 900 bytes, (900 - 600) / 100 = 3 bytes, one RGB triple each.
			int colorSize = (length - (buf.PointCount * 3 * 2)) / buf.PointCount;
			if (colorSize > 0)
			{
				GL.BindBuffer(BufferTarget.ArrayBuffer, gpuBuffer.ColorBufferIndex);
				var slice = bytes.AsMemory();
				slice = slice.Slice(buf.PointCount * 3 * 2);
				unsafe
				{
					// Pins the color slice so its address can be passed to GL.
					fixed (byte* pBytes = &(slice.Span.GetPinnableReference()))
					{
						GL.BufferData(BufferTarget.ArrayBuffer, new IntPtr(buf.PointCount * colorSize), new IntPtr(pBytes), BufferUsage.StaticDraw);
						GLHelper.GLErrorCheck();
					}
				}
			}

			GL.BindBuffer(BufferTarget.ArrayBuffer, 0);

			return buf;
		}

		public GPUBuffer GPULoaderFunctionDelayed(byte[] bytes, int length, int pointCount)
		{
			// Releasing these buffers only queues their handles; Render or DisposeBuffers deletes
			// them later inside the GL context.
			var gpuBuffer = new GPUPoints(bufferHandles => { GPUDataManager.EnqueueDeletion(bufferHandles); });

			var buf = new GPUBuffer
			{
				Buffer = gpuBuffer,
				PointCount = pointCount
			};

			GPUDataManager.EnqueueTransfer(bytes, length, buf);

			return buf;
		}

		public void Render(PointCloudAccelerationStructure accelerationStructure, Camera camera, List<PlaneD> clipPlanes, ProgressiveState state, Texture backgroundTexture, float alpha)
		{
			GLHelper.EnableGLErrorChecks = false;

			// Recreated when the viewport size changes or after DisposeBuffers has dropped it.
			if (RenderTarget == null || (int)camera.ScreenResolution.X != RenderTarget.Width || (int)camera.ScreenResolution.Y != RenderTarget.Height)
			{
				RenderTarget = RecreateRenderTarget((int)camera.ScreenResolution.X, (int)camera.ScreenResolution.Y, RenderTarget);
			}

			// All pending deletions run, but at most five queued uploads per frame, spreading
			// transfer cost over several frames.
			GPUDataManager.ExecuteDeletions(int.MaxValue);
			GPUDataManager.ExecuteTransfers(5);

			// Progress counts calls on this state; without a background only the first two calls
			// clear the target, and later ones keep drawing into the same image.
			bool firstPass = state.Progress == 0;
			bool secondPass = state.Progress == 1;
			state.Progress++;

			int currentProgram = -1;
			int currentColorMode = -1;
			int currentPointGroupID = -1;

			// Culling uses twice the camera far distance, so nodes up to that range are still
			// drawn.
			var frustum = FrustumFromCamera(camera, 2);

			GL.DepthMask(true);
			GL.ColorMask(true, true, true, true);
			GL.DepthFunc(DepthFunction.Lequal);

			GL.Enable(EnableCap.DepthTest);
			GL.Enable(EnableCap.Blend);

			GL.Disable(EnableCap.CullFace);
			GL.Disable(EnableCap.StencilTest);

			// Create Render Target
			if (backgroundTexture == null && (firstPass || secondPass))
			{
				CurrentRenderingTimestamp += 1;

				// Clearing starts a new image, and the timestamp increment lets every node be
				// drawn again.
				RenderTarget.BindAndClear(0.72f, 0.82f, 0.97f, 1f, 1f);
			}
			else if (backgroundTexture != null && ((GLTexture) backgroundTexture).Handle != 0)
			{
				// With a usable background texture every call starts a fresh image and redraws the
				// texture before the points.
				CurrentRenderingTimestamp += 1;

				RenderTarget.BindAndClear(1f, 0f, 0f, 1f, 1f);
				RenderBackgroundTexture(backgroundTexture, camera);
			}
			else
			{
				// render into existing rendertarget
				RenderTarget.Bind();
			}

			foreach (var node in accelerationStructure.RenderNodesByScore)
			{
				// Nodes are visited best score first; once the budget is spent the rest wait for
				// the next call.
				if (state.Budget <= 0)
				{
					break;
				}
				
				RenderNode(node, accelerationStructure, state, backgroundTexture, frustum, camera, alpha, ref currentColorMode, ref currentProgram,
					ref currentPointGroupID);
			}

			GL.DisableVertexAttribArray(0);
			GL.DisableVertexAttribArray(1);

			GL.BindTexture(TextureTarget.Texture2D, 0);

			state.Done = state.Budget <= 0;

			// currentColorMode holds the mode of the last node that passed culling; RGB clouds
			// resolve with a plain quad copy, other modes use eye-dome lighting when ES3 provides
			// a depth texture.
			ResolvePassRenderer = currentColorMode == 3
				? QuadResolveRenderer
				: (ES30Available
					? EDLResolveRenderer
					: QuadResolveRenderer);

			RenderResolvePass();
		}

		private ViewFrustum FrustumFromCamera(Camera camera, int farPlaneMultiplier = 1)
		{
			// A temporary controller copies the camera's pose and projection settings with only
			// the far plane scaled, and the frustum is derived from its matrices.
			var farPlaneController = new Controller()
			{
				EyePos = camera.EyePos,
				Far = camera.Far * farPlaneMultiplier,
				Near = camera.Near,
				ScreenResolution = camera.ScreenResolution,
				ViewSize = camera.ViewSize,
				FieldOfViewY = camera.FieldOfViewY
			};

            var frustum = new ViewFrustum();
			frustum.SetFrustum(farPlaneController.GetProjectionMatrix());
			frustum.SetView(farPlaneController.GetViewMatrix());
			return frustum;
		}

		private void RenderResolvePass()
		{
			GL.BindFramebuffer(FramebufferTarget.Framebuffer, 0);
			// Draws to the default framebuffer; the depth texture is passed only for ES3 targets.
			ResolvePassRenderer.Render((GLTexture)RenderTarget.ColorTexture, ES30Available ? (GLTexture)((RenderTargetES30)RenderTarget).DepthTexture : null);
		}

		public void Dispose()
		{
			// GL objects must be deleted on the context's thread, hence RunInContext.
			Renderer.RunInContext(() =>
			{
				RenderTarget?.Dispose();
				RenderTarget = null;

				GL.DeleteProgram(ShaderProgramHandleRGB);
				GL.DeleteProgram(ShaderProgramHandleSingleColor);
				GL.DeleteProgram(ShaderProgramHandleColorless);

				GPUDataManager.Dispose();
			});
		}

		public void DisposeBuffers(List<PointRenderNode> nodes)
		{
			nodes.ForEach(node => node.Dispose());
			// Queued buffer deletions run inside the GL context; the render target is dropped too,
			// so the next Render creates a new one at the camera resolution.
			Renderer.RunInContext(() =>
			{
				GPUDataManager.ExecuteDeletions(int.MaxValue);
				RenderTarget?.Dispose();
				RenderTarget = null;
			});
		}

		private void RenderNode(PointRenderNode node, PointCloudAccelerationStructure accelerationStructure, ProgressiveState state, Texture backgroundTexture, ViewFrustum frustum, Camera camera, float alpha, ref int colorMode, ref int programHandle, ref int pointGroupID)
		{
			// Already drawn into the current image during an earlier progressive pass.
			if (node.DrawTimestamp >= CurrentRenderingTimestamp)
			{
				return;
			}

			if (frustum.BBoxIntersecting(node.BoundingBox) == ViewFrustum.IntersectStatus.OUTSIDE)
			{
				return;
			}

			// The program changes only when the color mode changes. Nodes of the
			// same mode reuse the bound program.
			if (colorMode != node.PointGroup.ProcessingData.ColorMode)
			{
				// change point color mode
				colorMode = node.PointGroup.ProcessingData.ColorMode;
				// Mode 3 has per-point RGB, mode 1 a single byte per point, and any other mode
				// uses the colorless program.
				programHandle = colorMode == 3
					? ShaderProgramHandleRGB
					: (colorMode == 1
						? ShaderProgramHandleSingleColor
						: ShaderProgramHandleColorless);
				
				GL.UseProgram(programHandle);
				GL.Uniform1(GL.GetUniformLocation(programHandle, "uAlpha"), alpha * alpha);
			}

			// Colorless points additionally need the world matrix and the acceleration structure's
			// bounding box as uniforms.
			if (colorMode == 0)
			{
				// colorless mode
				{
					var worldMatrix = node.PointGroup.WorldTransform.ToMatrix();
					GL.UniformMatrix4(GL.GetUniformLocation(programHandle, "uWorldMatrix"), false, ref worldMatrix);
				}
				{
					GL.Uniform3(GL.GetUniformLocation(programHandle, "uBoundingBoxMin"), accelerationStructure.BoundingBox.Min.ToVector3());
					GL.Uniform3(GL.GetUniformLocation(programHandle, "uBoundingBoxMax"), accelerationStructure.BoundingBox.Max.ToVector3());
				}
			}

			if (pointGroupID != node.PointGroup.CaptureGroup.ID)
			{
				// Combined in the order world, view, projection before conversion to a GL matrix.
				var worldViewProjection = (node.PointGroup.WorldTransform * camera.GetViewMatrix() * camera.GetProjectionMatrix()).ToMatrix();
				GL.UniformMatrix4(GL.GetUniformLocation(programHandle, "uWorldViewProjectionMatrix"), false, ref worldViewProjection);
				GL.Uniform1(GL.GetUniformLocation(programHandle, "uPointScale"), (float)accelerationStructure.PointSize);
			}


			// Alpha is cached across calls; uAlpha is sent whenever a program is bound and to the
			// program in use when the value changes. The shader receives alpha squared; for example, 0.5 becomes 0.25.
			if (Alpha != alpha)
			{
				Alpha = alpha;
				GL.Uniform1(GL.GetUniformLocation(programHandle, "uAlpha"), Alpha * Alpha);
			}
			
			// Ref parameters cannot be captured by a lambda, so the handle is copied into a local.
			int progHandle = programHandle;
			node.GPUBuffer.Read(gpuBuffer =>
			{
				// Buffers that are missing, not yet loaded, disposed or lacking either handle are
				// skipped without stamping the node or spending budget.
				if (gpuBuffer?.Buffer == null) return;
				var gpuPoints = (GPUPoints)gpuBuffer.Buffer;

				if (!gpuPoints.IsLoaded) return;
				if (gpuPoints.IsDisposed) return;


				if (gpuPoints.PositionBufferIndex < 1) return;
				if (gpuPoints.ColorBufferIndex < 1) return;


				GL.Uniform3(GL.GetUniformLocation(progHandle, "uPatchTranslate"), new Vector3(node.PatchOffset.X, node.PatchOffset.Y, node.PatchOffset.Z));
				GL.Uniform1(GL.GetUniformLocation(progHandle, "uLevelScale"), (float)node.PointGroup.Scales[node.Level]);

				GL.Uniform1(GL.GetUniformLocation(progHandle, "uDistancePointSizeFactor"), accelerationStructure.UseSigmoidPrioritization ? 3.0f : 5.0f);
				GL.Uniform1(GL.GetUniformLocation(progHandle, "uUseSigmoidPointScaling"), accelerationStructure.UseSigmoidPrioritization ? 1 : 0);

				GL.BindBuffer(BufferTarget.ArrayBuffer, gpuPoints.PositionBufferIndex);
				// Positions are read as raw, non-normalized unsigned shorts; the patch translate
				// and level scale uniforms set above are applied to them for this node.
				GL.VertexAttribPointer(0, 3, VertexAttribPointerType.UnsignedShort, false, 0, IntPtr.Zero);
				GL.EnableVertexAttribArray(0);

				// color mode
				switch (node.PointGroup.ProcessingData.ColorMode)
				{
					case 1:
						GL.BindBuffer(BufferTarget.ArrayBuffer, gpuPoints.ColorBufferIndex);
						// One normalized byte per point, read as a value from 0 to 1.
						GL.VertexAttribPointer(1, 1, VertexAttribPointerType.UnsignedByte, true, 0, IntPtr.Zero);
						GL.EnableVertexAttribArray(1);
						break;

					case 3:
						GL.BindBuffer(BufferTarget.ArrayBuffer, gpuPoints.ColorBufferIndex);
						// Three normalized bytes per point give RGB in 0 to 1.
						GL.VertexAttribPointer(1, 3, VertexAttribPointerType.UnsignedByte, true, 0, IntPtr.Zero);
						GL.EnableVertexAttribArray(1);
						break;
				}

				// Stamped before drawing so later passes on this image skip the node.
				node.DrawTimestamp = CurrentRenderingTimestamp;

				GL.DrawArrays(BeginMode.Points, 0, gpuBuffer.PointCount);

				// With a background each point costs half; for example, 10000 points reduce the
				// budget by 5000 instead of 10000.
				state.Budget -= (int) (gpuBuffer.PointCount * (backgroundTexture != null ? 0.5 : 1));
			});
		}


		private void RenderBackgroundTexture(Texture backgroundTexture, Camera camera)
		{
			// The CPU mesh and its texture coordinates are built once, from the render target size
			// at the first call.
			if (BackgroundCPUMesh == null)
			{
				// One triangle through (-1,-1), (3,-1) and (-1,3) covers the whole -1 to 1 clip
				// square.
				var bgMesh = new Colored2DMesh
				{
					Color = 0xFFFFFFFF, // render texture as is
					Texture = backgroundTexture,
					Topology = Colored2DMeshBase.PrimitiveTopology.Triangle,
					TriangleVertices = new Float3[]
					{
						new Float3(-1.0f, -1.0f, 0.0f),
						new Float3(3.0f, -1.0f, 0.0f),
						new Float3(-1.0f, 3.0f, 0.0f),
					},
					TextureCoords = new Float2[3],
				};

				var imageSize = ((Controller)camera).UpdateFOV(RenderTarget.Width, RenderTarget.Height);

				var uiRot = new Float4x4(((Controller)camera).GetUIRotation());
				var rot = Float4x4.Invert(uiRot);

				// Each vertex is divided by the image size with X and Y swapped, turned by the
				// inverse UI rotation, halved and subtracted from the texture centre at 0.5.
				for (var i = 0; i < 3; i++)
				{
					var p = rot.TransformCoordinate(new Float3((bgMesh.TriangleVertices[i].Y / (float)imageSize.X), (bgMesh.TriangleVertices[i].X / (float)imageSize.Y), 0)).XY;
					p *= 0.5f;
					bgMesh.TextureCoords[i] = new Float2(0.5f, 0.5f) - p;
				}

				BackgroundCPUMesh = bgMesh;
			}

			// The GPU mesh is uploaded once; later calls only swap in the current texture.
			if (BackgroundGPUTexture == null)
			{
				BackgroundGPUTexture = MeshRenderer.UploadGPUMesh(BackgroundCPUMesh);
			}
			else
			{
				BackgroundGPUTexture.Texture = backgroundTexture;
			}


			Colored2DMeshBase[] meshes = { BackgroundGPUTexture };

			MeshRenderer.Render(meshes, false);
		}
	}

	/// <summary>
	/// Copies the color texture to the screen with a plain quad and ignores the depth texture.
	/// </summary>
	class QuadResolvePass : ResolvePassRenderProgram
	{
		private SimpleQuadRenderer QuadRenderer;

		public QuadResolvePass()
		{
			QuadRenderer = new SimpleQuadRenderer();
		}

		public void Render(GLTexture colorTexture, GLTexture depthTexture)
		{
			QuadRenderer.Render(colorTexture);
		}
	}
}
