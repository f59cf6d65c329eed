/*
 * Implements the shared rendering service on Android over a Xamarin.Forms OpenGLView, handing each
 * kind of drawing to a specialised renderer that is mostly created on first use. Init builds the
 * view and installs the frame callback. Each frame runs pending GL dispose work and queued
 * actions, sets the viewport, then calls the caller's display handler. Code on other threads
 * reaches the GL context only through RunInContext, which queues an action and triggers a redraw.
 * On the first frame, the extension list and the vertex texture unit count are stored in static
 * fields, which CreateSceneRenderer later checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using Common.DependencyServices;
using RalsaRo.Geometry3D;
using OpenTK;
using Android.Opengl;
using OpenTK.Graphics;
using OpenTK.Graphics.ES20;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using GL = OpenTK.Graphics.ES20.GL;
using View = Xamarin.Forms.View;
using Resource = Common.Resources.ResourceManager;

[assembly: Xamarin.Forms.Dependency(typeof(Common.Droid.GLRenderer.Renderer))]

namespace Common.Droid.GLRenderer
{
	/// <summary>
	/// Reaches the Xamarin.Forms Android platform's renderer attached property by reflection, so
	/// code can find the native renderer behind a Forms element. GetRenderer returns null for a
	/// null element.
	/// </summary>
	public static class ViewExtensions
	{
		private static readonly Type _platformType = Type.GetType("Xamarin.Forms.Platform.Android.Platform, Xamarin.Forms.Platform.Android", true);
		private static BindableProperty _rendererProperty;
		public static BindableProperty RendererProperty
		{
			get
			{
				_rendererProperty = (BindableProperty)_platformType.GetField("RendererProperty", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(null);
				return _rendererProperty;
			}
		}

		public static IVisualElementRenderer GetRenderer(this BindableObject bindableObject)
		{
			var result = (IVisualElementRenderer)bindableObject?.GetValue(RendererProperty);
			return result;
		}
	}

	public class Renderer : IOpenGlRenderer, IDisposable
	{
		Xamarin.Forms.OpenGLView glview;
		public static System.Collections.Generic.HashSet<string> Extensions = null;
		public static int MaxVertexTextureUnits = 0;

		QuadRenderer quadrender;
		ColoredMesh2DRenderer mesh2drender;
		SiteWalkDiskRenderer SiteWalkDiskRenderer;
		SphericalPhotoRenderer SphericalPhotoRenderer;
		MeshDC2Renderer meshDc2Renderer;
		Mesh3DRenderer mesh3drender;
		StencilHandler StencilHandler;

		/// <summary>
		/// Shared counter that gives each Renderer a distinct id, starting at 1; the id goes into
		/// the view's AutomationId.
		/// </summary>
		static int idpool = 1;
		int id;

		bool hasDepthBuffer;
		int width, height;
		public int ID { get { return id; } }

		/// <summary>
		/// Thread-static, so it is true only on the thread running the frame callback and only
		/// while that callback runs. RunInContext uses it to decide whether to run an action at
		/// once.
		/// </summary>
		[ThreadStatic]
		public static bool InGLContext = false;

		/// <summary>
		/// Actions waiting for the next frame. The list is guarded by locking itself because
		/// RunInContext can add to it from outside the GL thread.
		/// </summary>
		List<Action> InContextActions = new List<Action>();

		public DateTime lastLowMemoryHandled = DateTime.MinValue;

		public static bool GLES3 = false;

		public Renderer()
		{
			id = idpool++;
		}

		~Renderer()
		{
			Dispose();
		}

		public void Dispose()
		{
			glview = null;
			quadrender?.Dispose();
			mesh2drender?.Dispose();
			meshDc2Renderer?.Dispose();
			SphericalPhotoRenderer?.Dispose();
			SiteWalkDiskRenderer?.Dispose();
		}

		Common.DependencyServices.Drawing2DInfo Drawing2DInfo;

		/// <summary>
		/// Throws if called twice on one renderer. The view starts at a tiny scale and is set to
		/// full scale on the main thread during the second frame callback, when count is 1. The
		/// first frame is therefore drawn while the view is nearly invisible.
		/// </summary>
		public MR.Gestures.ContentView Init(Action<Rectangle> onDisplay, bool depthBuffer, Action onPostRender = null)
		{
			hasDepthBuffer = depthBuffer;
			if (glview != null)
				throw new Exception("Only one view per renderer");

			glview = new OpenGLView() { IsEnabled = false };

			int count = 0;
			glview.Scale = 0.0001;
			glview.OnDisplay = delegate (Rectangle rect)
			{
				if (glview == null)
					return;

				bool unload = true;

				if (count++ == 1)
				{
					Device.BeginInvokeOnMainThread(() => { if (glview != null) glview.Scale = 1; });
				}

				// Runs only while the static Extensions is null, so the first frame of any
				// Renderer fills it for all of them. It also records the GPU renderer string and
				// the vertex texture unit limit.
				LazyInitializer.EnsureInitialized(ref Extensions, () =>
				{
					var ext = new HashSet<string>();

					string glVendor = GL.GetString(StringName.Renderer);
					Common.Utilities.DC2Utilities.GPUModel = glVendor;

					var extstring = GL.GetString(StringName.Extensions);
					var extsplit = extstring.Split(' ');
					foreach (var es in extsplit)
						ext.Add(es);

					GL.GetInteger(GetPName.MaxVertexTextureImageUnits, out MaxVertexTextureUnits);

					return ext;
				});

				try
				{
					InGLContext = true;

					GLDisposeQueue.Run();

					// Reset before the queued actions run, so an action can call SkipOnDisplay to
					// suppress the display handler for this frame only.
					_skipOnDisplay = false;

					lock (InContextActions)
					{
						foreach (var a in InContextActions)
						{
							try
							{
								a.Invoke();
							}
							catch (Exception)
							{
							}
						}
						if (InContextActions.Count > 0)
						{
							InContextActions.Clear();
						}
					}

					// Since unload is always true, every frame turns the render loop off. Another
					// frame is drawn only when RequestRefresh or Refresh asks for one.
					if (unload)
					{
						try
						{
							glview.HasRenderLoop = false;
						}
						catch (Exception)
						{
						}
					}

					// The rectangle is truncated to whole pixels, and width and height are kept
					// for the read-back methods.
					width = (int)rect.Width;
					height = (int)rect.Height;
					GL.Viewport(0, 0, width, height);

					if (!_skipOnDisplay)
						onDisplay(rect);
				}
				finally
				{
					InGLContext = false;
				}
			};
			Grid grid = new Grid()
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			grid.Children.Add(glview);
			MR.Gestures.ContentView view = new MR.Gestures.ContentView
			{
				Content = grid
			};

			view.AutomationId = "RendererView" + id.ToString();
			view.PropertyChanged += ContentView_PropertyChanged;


			return view;
		}

		/// <summary>
		/// Mirrors the Forms IsVisible flag onto the native GLSurfaceView. It does nothing when no
		/// matching renderer is attached and ignores any exception.
		/// </summary>
		private void ContentView_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			try
			{
				if (e.PropertyName == nameof(View.IsVisible))
				{
					if (glview.GetRenderer() is ViewRenderer<Xamarin.Forms.OpenGLView, GLSurfaceView> renderer)
					{
						if (renderer.Control is { } control)
						{
							control.Visibility = (sender as Xamarin.Forms.View).IsVisible ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Invisible;
						}
					};
				}
			}
			catch (Exception)
			{
			}
		}

		private void Grid_LayoutChanged(object sender, EventArgs e)
		{
			RequestRefresh();
		}

		public bool Refresh()
		{
			if (glview == null)
				return false;
			glview.Display();
			return true;
		}

		/// <summary>
		/// Sets HasRenderLoop directly. If the view still reports false, the same setter is queued
		/// to run inside the GL context, and RunInContext also requests a redraw. Exceptions are
		/// ignored.
		/// </summary>
		public void RequestRefresh()
		{
			void SetHasRenderLoopTrue()
			{
				if (glview != null)
					glview.HasRenderLoop = true;
			}

			try
			{
				SetHasRenderLoopTrue();
				if (glview.HasRenderLoop == false)
					RunInContext(SetHasRenderLoopTrue);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// On the GL thread during a frame the action runs at once. Elsewhere it waits for the next
		/// frame callback, where any exception it throws is swallowed. In both cases a redraw is
		/// requested, which does nothing once glview is null.
		/// </summary>
		public void RunInContext(Action a)
		{
			if (InGLContext)
				a();
			else
			{
				lock (InContextActions)
				{
					InContextActions.Add(a);
				}
			}
			Refresh();
		}

		public void Clear(float r, float g, float b, bool depthstencil)
		{
			GL.ClearColor(r, g, b, 1);
			GL.Clear(ClearBufferMask.ColorBufferBit | (depthstencil ? ClearBufferMask.DepthBufferBit : 0));
		}

		public Common.DependencyServices.Texture CreateTexture(Stream data, string source)
		{
			return GLTexture.Create(new Stream[] { data }, source);
		}

		/// <summary>
		/// A cube texture needs exactly six face streams; any other count throws before anything is
		/// created.
		/// </summary>
		public Common.DependencyServices.Texture CreateCubeTexture(Stream[] datas, string source)
		{
			if (datas.Length != 6)
				throw new Exception("Cubemap should have 6 faces");
			return GLTexture.Create(datas, source);
		}

		public void SetBlending(bool enable)
		{
			if (enable)
			{
				GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
				GL.Enable(EnableCap.Blend);
			}
			else
				GL.Disable(EnableCap.Blend);
		}

		public void SetDepthTesting(bool enable)
		{
			if (enable)
				GL.Enable(EnableCap.DepthTest);
			else
				GL.Disable(EnableCap.DepthTest);
		}

		/// <summary>
		/// Stencil testing is only turned on when a stencil handler exists; otherwise the call
		/// disables it.
		/// </summary>
		public void SetStencilTesting(bool enable)
		{
			if (enable && StencilHandler != null)
				GL.Enable(EnableCap.StencilTest);
			else
				GL.Disable(EnableCap.StencilTest);
		}

		public void SetDrawing2DInfo(RalsaRo.Geometry2D.AABS bounds, double zoomLevel, double scale)
		{
			Drawing2DInfo = new Common.DependencyServices.Drawing2DInfo()
			{
				MapSpaceBBox = bounds,
				ZoomLevel = zoomLevel,
				PixelScale = scale,
			};
			StencilHandler?.UpdateDrawingInfo(Drawing2DInfo);
		}

		/// <summary>
		/// A null or empty list disposes and drops the handler. Otherwise a single handler is
		/// created once and reused, with its polygon list replaced.
		/// </summary>
		public void SetStencilHandler(List<Common.Overlay.PolygonOverlayElement> zonePolygons)
		{
			if (zonePolygons == null || !zonePolygons.Any())
			{
				StencilHandler?.Dispose();
				StencilHandler = null;
				return;
			}
			if (StencilHandler == null)
			{
				StencilHandler = new StencilHandler();
			}
			StencilHandler.PolygonOverlayElements = zonePolygons;
		}

		/// <summary>
		/// Reads one RGBA pixel, with y flipped as height - y because GL rows count from the
		/// bottom. On a little-endian device the bytes land as 0xAABBGGRR, and the shifts swap red
		/// and blue and drop alpha. For example, R 0x12, G 0x34 and B 0x56 give 0x123456.
		/// </summary>
		public uint ReadBackbuffer(int x, int y)
		{
			uint result = 0;

			GL.ReadPixels(x, height - y, 1, 1, PixelFormat.Rgba, PixelType.UnsignedByte, ref result);

			return ((result & 0x000000FF) << 16) + (result & 0x0000FF00) + ((result & 0x00FF0000) >> 16);
		}

		/// <summary>
		/// Copies the current framebuffer, at the size of the last frame, into a new linearly
		/// filtered, edge-clamped RGB texture, then unbinds it. It must run in the GL context after
		/// drawing.
		/// </summary>
		public Common.DependencyServices.Texture BackbufferToTexture()
		{
			int newname = GL.GenTexture();

			GL.BindTexture(TextureTarget.Texture2D, newname);
			GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
			GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMinFilter.Linear);
			GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
			GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);
			var gltexture = new GLTexture(newname, width, height, global::Common.Resources.ResourceManager.GetResource(global::Common.Resources.ResourceManager.Type.GlBackBuffer), TextureTarget.Texture2D);

			GL.CopyTexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgb, 0, 0, width, height, 0);
			GL.BindTexture(TextureTarget.Texture2D, 0);
			return gltexture;
		}

		/// <summary>
		/// Finish waits for pending drawing before the read. GL returns rows bottom-up, so row i is
		/// copied to row height - 1 - i; with height 3, row 0 becomes row 2.
		/// </summary>
		public byte[] BackbufferToJpeg()
		{
			var values = new byte[width * height * 4];
			GL.Finish();

			GL.ReadPixels(0, 0, width, height, PixelFormat.Rgba, PixelType.UnsignedByte, values);

			var newarray = new byte[width * height * 4];

			for (int i = 0; i < height; ++i)
				Buffer.BlockCopy(values, i * width * 4, newarray, (height - 1 - i) * width * 4, width * 4);

			return GLTexture.SaveAsJpeg(newarray, width, height);
		}

		public void RenderDepthQuad(TexturedQuad quad)
		{
			if (quadrender == null)
				quadrender = new QuadRenderer();
			quadrender.RenderDepth(quad);
		}

		/// <summary>
		/// The quad renderer is created even for an empty array, which then returns without
		/// drawing. Otherwise StencilHandler.Draw, when a handler exists, runs before the quads.
		/// </summary>
		public void RenderQuads(TexturedQuad[] quads)
		{
			if (quadrender == null)
				quadrender = new QuadRenderer();

			if (quads.Length == 0)
				return;

			StencilHandler?.Draw();
			quadrender.Render(quads);
		}

		public void RenderCubeQuad(TexturedQuad quad, Common.DependencyServices.Texture IDTexture, RalsaRo.Geometry3D.Float4 matchColor, RalsaRo.Geometry3D.Float4 markColor, bool pointsampled)
		{
			if (quadrender == null)
				quadrender = new QuadRenderer();
			quadrender.RenderCubes(new TexturedQuad[] { quad }, IDTexture, matchColor, markColor, pointsampled);
		}

		public Colored2DMeshGPU UploadGPUMesh(Colored2DMesh mesh)
		{
			if (mesh2drender == null)
				mesh2drender = new ColoredMesh2DRenderer();
			return mesh2drender.UploadGPUMesh(mesh);
		}

		public void Render2DMeshes(Colored2DMeshBase[] meshes, bool doDepthTest, bool doBlending)
		{
			if (mesh2drender == null)
				mesh2drender = new ColoredMesh2DRenderer();
			mesh2drender.Render(meshes, doDepthTest);
		}

		public void Render3DDisks(RalsaRo.Geometry3D.Double4x4 viewProjection, List<RalsaRo.Geometry3D.Double3> positions, double scale, Xamarin.Forms.Color color)
		{
			if (SiteWalkDiskRenderer == null)
				SiteWalkDiskRenderer = new SiteWalkDiskRenderer();

			SiteWalkDiskRenderer.RenderDisks(viewProjection.ToMatrix(), positions, scale, new RalsaRo.Geometry3D.Double4(color.R, color.G, color.B, color.A));
		}

		public void RenderEquirectangularTexture(RalsaRo.Geometry3D.Double4x4 viewProjection, Common.DependencyServices.Texture texture, RalsaRo.Geometry3D.Double4 rotation, double scale = 1, double alpha = 1)
		{
			if (SphericalPhotoRenderer == null)
				SphericalPhotoRenderer = new SphericalPhotoRenderer();

			SphericalPhotoRenderer.Render(viewProjection.ToMatrix(), texture, rotation.AsQuaternion(), (float) scale, (float)alpha);
		}


		public void UploadGPUMesh(BimServer.Rendering.DC2.MeshBase mesh)
		{
			mesh.LoadGPUMesh();
		}

		public void UploadGPUGroup<T>(T group)
		{
			if (group is BimServer.Rendering.DC2.MeshGroup)
				(group as BimServer.Rendering.DC2.MeshGroup).LoadGPUTables();
			else if (group is BimServer.Rendering.DC2.TextGroup)
				(group as BimServer.Rendering.DC2.TextGroup).LoadGPUTables();
		}

		private bool _skipOnDisplay;
		public void SkipOnDisplay()
		{
			_skipOnDisplay = true;
		}

		public void IncludeOnDisplay()
		{
			_skipOnDisplay = false;
		}

		/// <summary>
		/// Passes the DC2 renderer the bounds and zoom last given to SetDrawing2DInfo, so that
		/// method should be called first.
		/// </summary>
		public void RenderDC2meshes(BimServer.Rendering.DC2.DC2Node dc2Node)
		{
			if (meshDc2Renderer == null)
				meshDc2Renderer = new MeshDC2Renderer();

			if (dc2Node == null)
				return;

			meshDc2Renderer.UpdateViewPort(Drawing2DInfo.MapSpaceBBox, Drawing2DInfo.ZoomLevel);
			meshDc2Renderer.Render(dc2Node, StencilHandler);
		}

		public void Set3DMeshrenderer()
		{
			if (mesh3drender == null)
				mesh3drender = new Mesh3DRenderer();
		}

		/// <summary>
		/// Draws nothing until Set3DMeshrenderer has created the mesh renderer.
		/// </summary>
		public void Render3DMeshes(Mesh3D[] meshes, RalsaRo.Geometry3D.Float4x4 worldviewprojection)
		{
			mesh3drender?.Render(meshes, worldviewprojection);
		}

		internal void Render3DMeshes(Mesh3D[] meshes, Matrix4 worldviewprojection)
		{
			mesh3drender?.Render(meshes, worldviewprojection);
		}

		double Common.DependencyServices.IOpenGlRenderer.PhysicalPixelScale()
		{
			return Common.Droid.Utilities.Utils.PixelDensity;
		}

		/// <summary>
		/// Extensions is filled on the first frame, so this must be called after one. A scene
		/// renderer is returned only when all of these hold: standard derivatives plus an 8-bit
		/// RGBA extension, or GLES3; at least one vertex texture unit; a renderer string that
		/// passes the name check; and a maximum texture size of at least 4096. Otherwise the result
		/// is null. The 3D texture extension turns on the 3D lookup table, and GLES3 selects the
		/// ArDyn variant.
		/// </summary>
		public ISlimRenderer CreateSceneRenderer()
		{
			if ((Extensions.Contains("GL_OES_standard_derivatives") && (Extensions.Contains("GL_ARM_rgba8") || Extensions.Contains("GL_OES_rgb8_rgba8"))) || GLES3)
			{
				if ((MaxVertexTextureUnits > 0))
				{
					bool use3DTexLut = false;
					if ((GL.GetString(StringName.Renderer)).ToLower().Contains("tegra"))
					{
						return null;
					}

					int maxTexture;
					GL.GetInteger(GetPName.MaxTextureSize, out maxTexture);
					if (maxTexture < 4096)
						return null;
					else
					{
						if (Extensions.Contains("GL_OES_texture_3D"))
							use3DTexLut = true;
					}

					if (!GLES3)
					{
						return new SceneRenderer(this, use3DTexLut);
					}
					else
					{
						return new SceneRendererArDyn(this, use3DTexLut);
					}
				}
			}
			return null;
		}

		public Common.BimEngine.IPointRenderer CreatePointRenderer()
		{
			return new PointCloudRenderer(this);
		}

		/// <summary>
		/// Always returns null, so no GPU query is offered by this renderer.
		/// </summary>
		public IQuery StartQuery()
		{
			return null;
		}

		/// <summary>
		/// Returns kilobytes: available memory in bytes divided by 1024, less 150000, less a
		/// further 100000 when the system reports low memory. For 1,000,000 KB free and no
		/// low-memory flag the result is 850000, and small amounts give a negative result.
		/// </summary>
		public int GetAvailableMemory()
		{
			var mi = new Android.App.ActivityManager.MemoryInfo();
			Common.Droid.Utilities.Utils.ActivityManager.GetMemoryInfo(mi);
			return (int)(mi.AvailMem / 1024) - 150000 - (mi.LowMemory ? 100000 : 0);
		}

		public Common.DependencyServices.IInstrumentation GetInstrumentation()
		{
			return null;
		}


		public void EnableInstrumentation()
		{

		}
		public void DisableInstrumentation()
		{

		}
	}
}
