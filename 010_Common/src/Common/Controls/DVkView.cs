using BimServer.Rendering.DC2;
using Common.DependencyServices;
using TileEngine.TileProvider;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// The view a Vulkan renderer draws into. The platform's view renderer creates the Vulkan
	/// instance (T) for the native surface, hands it over through VulkanInstance and calls
	/// OnDisplay for each frame it draws while HasRenderLoop is set.
	/// </summary>
	public class DVkView<T> : View where T : class
	{
		readonly IApplicationRendererInterface _applicationRenderer;
		readonly IVulkanRenderer _renderer;
		readonly IRenderGraph _renderGraph;
		readonly IRenderGraphBuilder2D _renderGraphBuilder2D;

		T _vulkanInstance;

		public DVkView(IApplicationRendererInterface applicationRenderer, IVulkanRenderer renderer,
			IRenderGraph renderGraph, IRenderGraphBuilder2D renderGraphBuilder2D)
		{
			_applicationRenderer = applicationRenderer;
			_renderer = renderer;
			_renderGraph = renderGraph;
			_renderGraphBuilder2D = renderGraphBuilder2D;
		}

		/// <summary>
		/// The instance for the current native surface. Each time it is handed over (also after the
		/// surface was recreated) the renderer is told that it is ready.
		/// </summary>
		public T VulkanInstance
		{
			get { return _vulkanInstance; }
			set
			{
				_vulkanInstance = value;
				if (value != null)
				{
					_renderer.OnInstanceReady();
				}
			}
		}

		/// <summary>While set, the view renderer keeps asking for new frames.</summary>
		public bool HasRenderLoop { get; set; } = true;

		/// <summary>While set, frames are not drawn (the app is in the background).</summary>
		public bool OnPaused { get; set; }

		/// <summary>Set once the native surface is gone; the render loop ends.</summary>
		public bool IsDisposed { get; set; }

		/// <summary>
		/// Draws one frame of the given size through the renderer.
		/// </summary>
		public void OnDisplay(Rectangle rect)
		{
			if (OnPaused || IsDisposed || _vulkanInstance == null)
			{
				return;
			}

			if (_renderer.IsUsingRenderGraph() && _applicationRenderer is TileMapView tileMapView)
			{
				tileMapView.RecordRenderGraph(_renderGraph, _renderGraphBuilder2D, rect);
			}

			_renderer.OnDisplay(rect, _applicationRenderer, _renderGraph);
		}
	}
}
