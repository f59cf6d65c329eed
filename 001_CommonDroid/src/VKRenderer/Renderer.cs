/*
 * Drives Vulkan rendering for one Xamarin view. Init creates the DVkView, and OnInstanceReady
 * later builds the command pool and render graph, registers textures queued before the instance
 * existed, and completes the creation task. Each OnDisplay waits on the fence of the current frame
 * slot, acquires a swapchain image, and records and submits the frame through DeprecatedOnDisplay.
 * It then presents, waits for the queues to go idle and moves to the other of the two slots.
 * Swapchain recreation is triggered by out-of-date results, a recreated surface or a forced flag,
 * and runs queued actions before rebuilding. Work from other threads is queued with RunInContext
 * and executed during the next frame's recording.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;
using Android.Runtime;
using BimServer.Rendering.DC2;
using Common.BimEngine;
using Common.Controls;
using Common.DependencyServices;
using Common.Droid.GLRenderer;
using Common.Droid.Utilities;
using Common.Droid.VKRenderer.DVkCore;
using Common.Overlay;
using Common.Resources;
using Common.States;
using Common.Utilities;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;
using Vulkan;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using SurfaceTransformFlagsKHR = Vulkan.VkSurfaceTransformFlagsKHR;
using ResourceManager = Common.Resources.ResourceManager;

namespace Common.Droid.VKRenderer
{
    public class Renderer : IVulkanRenderer, IDisposable
    {
        /// <summary>
        /// Only one view per renderer. The Vulkan instance is reached through it, so a null view
        /// means there is no instance and Dispose does nothing.
        /// </summary>
        private DVkView<DVkInstance> _dVkView = null;
        private MeshDC2RendererVk? _meshDC2Renderer;
        private ColoredMesh2DRendererVk? _mesh2DRenderer;
        private QuadRenderer? _quadTileRenderer;
        private QuadRenderer? _quadRenderer;
        private Drawing2DInfo? _drawing2DInfo;

        private DVkFullScreenQuadRenderer? _fullScreenQuadRenderer;
        /// <summary>
        /// Completed by OnInstanceReady and cancelled by Dispose. Init replaces it once it has
        /// finished, so a reused renderer can be awaited again.
        /// </summary>
        private TaskCompletionSource<bool> _vulkanInstanceCreated = new();

        private DVkCommandPool _dVkCommandPool;

        private DVkInstance? VulkanInstance => _dVkView?.VulkanInstance;
        private readonly RenderGraph _renderGraph = new();
        private readonly RenderGraphBuilder2D _renderGraphBuilder2D = new();

        private readonly bool _isUsingRenderGraph;
        /// <summary>
        /// Frame slot index that cycles 0, 1, 0, and so on. It selects the fence, the acquire
        /// semaphore and the instrumentation query set for the frame.
        /// </summary>
        private uint _currentFrame;
        private bool _disposed;
        private bool _isMeasuring;

        /// <summary>
        /// Set by QuerySwapchainRecreation. It is consumed and cleared by whichever check runs
        /// first: the acquire-result check or the present-result check.
        /// </summary>
        private bool _forceSwapchainRecreation;
        private uint _imageIndex;
        /// <summary>
        /// Depth clear value for the first render pass. SetDepthClearValue switches it to 0.0 when
        /// zones are masked.
        /// </summary>
        private float _depthClearValue = 1.0f;

        /// <summary>
        /// Per thread, and true only on the thread that is inside DeprecatedOnDisplay. RunInContext
        /// uses it to decide between running an action at once and queueing it.
        /// </summary>
        [ThreadStatic]
        public static bool InVulkanContext;

        private const uint FramesInFlight = 2;
        /// <summary>
        /// Textures created before the instance existed. OnInstanceReady registers them and then
        /// clears the list.
        /// </summary>
        private readonly List<VkTexture> _unregisteredTextures = new();
        private readonly List<Action> _inContextActions = new();
        private readonly List<Action> _atSwapchainRecreationActions = new();

        private DVkCore.IVulkanInstrumentation _instrumentation;
        private bool _enableInstrumentation;

        ~Renderer()
        {
            Dispose();
        }

        /// <summary>
        /// Waits for the queues to go idle before destroying anything, so no submitted work still
        /// uses these resources. Sub-renderers, instrumentation and the command pool are released
        /// before the instance itself is destroyed. Cancelling the creation task makes
        /// WaitOnVulkanInstanceCreation return a completed task afterwards.
        /// </summary>
        public void Dispose()
        {
            if (_disposed || VulkanInstance == null)
            {
                return;
            }

            VulkanInstance.Device.WaitForQueuesToIdle();

            _meshDC2Renderer?.Dispose();
            _mesh2DRenderer?.Dispose();
            _quadTileRenderer?.Dispose();
            _quadRenderer?.Dispose();
            _fullScreenQuadRenderer?.Dispose();
            _instrumentation.Dispose(VulkanInstance.Device);

            _dVkCommandPool.Dispose();
            _dVkCommandPool = null;
            _renderGraphBuilder2D.Dispose();
            _renderGraph.Dispose();
            VulkanInstance.Destroy();
            _vulkanInstanceCreated?.TrySetCanceled();
            _dVkView = null;
            _disposed = true;
        }

        public bool _shouldMaskZones;

        /// <summary>
        /// Throws, and marks the renderer as disposed, on devices without Vulkan support so that
        /// callers can fall back to OpenGL.
        /// </summary>
        public Renderer()
        {
            if (!DVkInstance.HasVulkanSupport())
            {
                _disposed = true;

                throw new Exception("Device does not support Vulkan! Fallback to OpenGL");
            }
        }

        public MR.Gestures.ContentView Init
            (IApplicationRendererInterface applicationRenderer, bool hasDepthBuffer,
                bool shouldMaskZones = false)
        {
            if (_dVkView != null)
            {
                throw new Exception("You can only have one view per renderer!");
            }

            // After Dispose the completion source is already completed or cancelled, so a new one
            // is needed for this view's initialisation.
            if (_vulkanInstanceCreated.Task.IsCompleted)
            {
                _vulkanInstanceCreated = new TaskCompletionSource<bool>();
            }

            _disposed = false;

            _dVkView = new DVkView<DVkInstance>(applicationRenderer, this, _renderGraph, _renderGraphBuilder2D);

            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { _dVkView }
            };

            var contentView = new MR.Gestures.ContentView
            {
                Content = grid
            };

            // Forwards changes of the view's visibility to the native control through
            // ContentView_PropertyChanged.
            contentView.PropertyChanged += ContentView_PropertyChanged;

            _shouldMaskZones = shouldMaskZones;
            return contentView;
        }

        /// <summary>
        /// Records one frame into a pooled command buffer. The first render pass is begun with true
        /// and the depth clear value, and the application's OnPreRender records into it. Timestamp
        /// queries are reset between the passes, outside any render pass. The second pass is begun
        /// with false and holds the main OnDisplay drawing, with frame-begin and frame-end
        /// timestamps. The returned semaphores and fence come from the graphics-queue submit.
        /// </summary>
        public (VkSemaphore[], DVkFence) DeprecatedOnDisplay(Rectangle rect, IApplicationRendererInterface applicationRenderer,
            uint imageIndex, VkSemaphore[] waitSemaphores)
        {
            // From here until the submit, RunInContext calls on this thread execute at once
            // instead of being queued.
            InVulkanContext = true;
            var commandBuffer = _dVkCommandPool.RequestCommandBuffer();

            VulkanInstance.BeginCommandBuffer(commandBuffer);
            VulkanInstance.BeginRenderPass(commandBuffer, imageIndex, true, _depthClearValue);
            applicationRenderer.OnPreRender(this, commandBuffer, rect);
            VulkanInstance.EndRenderPass(commandBuffer);

            _instrumentation.ResetQueries(commandBuffer, _currentFrame);
            VulkanInstance.BeginRenderPass(commandBuffer, imageIndex, false);

            _instrumentation.RecordFrameBegin(commandBuffer, _currentFrame);

            RunInContextActions();
            // Cleared every frame. RequestRefresh sets it again when another frame is wanted.
            _dVkView.HasRenderLoop = false;
            applicationRenderer.OnDisplay(rect, commandBuffer);

            VulkanInstance.EndRenderPass(commandBuffer);
            _instrumentation.RecordFrameEnd(commandBuffer, _currentFrame);
            VulkanInstance.EndCommandBuffer(commandBuffer);

            // The submit waits on the semaphores from image acquisition. Its signal semaphores are
            // passed on to the present call.
            var (signalSemaphores, fence) = VulkanInstance.Device.GraphicsQueue.Submit
                (new[] { commandBuffer }, _currentFrame, waitSemaphores);

            // The buffer becomes reusable only when this submission's fence runs its fenced
            // actions.
            _dVkCommandPool.ReturnCommandBuffer(commandBuffer, fence);

            InVulkanContext = false;

            return (signalSemaphores, fence);
        }

        public void OnDisplay(Rectangle rect, IApplicationRendererInterface applicationRenderer, IRenderGraph renderGraphInterface)
        {
            if (VulkanInstance == null || _disposed)
            {
                return;
            }

            SetReady();

            // Blocks until the previous submission that used this frame slot has finished.
            VulkanInstance.Device.GraphicsQueue.GetFence(_currentFrame).Wait();

            var (result, acquiredSemaphores, imageIndex) =
                VulkanInstance.Swapchain.AcquireNextImage(_currentFrame);

            // Kept in a field because presenting, the back-buffer readbacks and the error report
            // use it.
            _imageIndex = imageIndex;
            // The fence is reset only after the acquire result is checked, so an early return on
            // an out-of-date swapchain leaves this slot's fence signalled for the next wait.
            if (!CheckSwapchainImageResult(result, _currentFrame))
            {
                return;
            }

            // Reached only when the acquire succeeded, so this frame is certain to be submitted.
            VulkanInstance.Device.GraphicsQueue.ResetFence(_currentFrame);

            SetInstrumentation();
            var (signalSemaphores, fence) = DeprecatedOnDisplay(rect, applicationRenderer, imageIndex, acquiredSemaphores);

            var presentResult = VulkanInstance.Device.PresentQueue.Submit
                (VulkanInstance.Swapchain, _imageIndex, signalSemaphores);
            CheckPresentResult(presentResult);

            // Waiting for idle after present guarantees that the frame's timestamp queries are
            // complete before their results are read.
            VulkanInstance.Device.WaitForQueuesToIdle();

            _instrumentation.RetrieveResults(VulkanInstance.Device, _currentFrame);

            // With FramesInFlight = 2, the slot moves 0→1 after this frame and 1→0 after the next.
            _currentFrame = (_currentFrame + 1) % FramesInFlight;

            applicationRenderer.OnPostRender();

            // The flag only stays true for the frame in which the swapchain was rebuilt, which is
            // the window HasRecreatedSwapChain can report it in.
            VulkanInstance.SwapchainRecreated = false;
        }

        /// <summary>
        /// Rebuilds the swapchain before the frame starts if the instance reports that its surface
        /// was recreated, then clears that flag.
        /// </summary>
        private void SetReady()
        {
            if (VulkanInstance.SurfaceRecreated)
            {
                RecreateSwapchain();

                VulkanInstance.SurfaceRecreated = false;
            }
        }

        /// <summary>
        /// Runs once the instance exists. The ??= keeps an existing command pool if the instance
        /// becomes ready again. Textures queued by CreateTexture are registered here before waiters
        /// on the creation task are released.
        /// </summary>
        public void OnInstanceReady()
        {
            SetInstrumentation();

            _dVkCommandPool ??= new DVkCommandPool(VulkanInstance);

            _renderGraph.Init(VulkanInstance);
            _renderGraphBuilder2D.Init(VulkanInstance, _renderGraph);

            foreach (var texture in _unregisteredTextures)
            {
                VulkanInstance.TextureManager.RegisterTexture(texture);
            }

            _unregisteredTextures.Clear();
            _vulkanInstanceCreated.TrySetResult(true);
        }

        /// <summary>
        /// This method should be waited on from any place where (Vulkan)Renderer functionality is accessed.
        /// It will wait for until the DVkView has initialized which will indirectly initialize the renderer
        /// </summary>
        public Task WaitOnVulkanInstanceCreation()
        {
            // Awaiting a cancelled task throws, so after Dispose callers receive an
            // already-completed task instead.
            if (!_vulkanInstanceCreated.Task.IsCanceled)
            {
                return _vulkanInstanceCreated.Task;
            }

            // this "instance" has been disposed
            return Task.CompletedTask;
        }

        public void SetIsMeasuring(bool isMeasuring)
        {
            _isMeasuring = isMeasuring;
        }

        /// <summary>
        /// Exceptions from each action are swallowed so that one failing action does not stop the
        /// rest. The list is emptied after all have run. An action that calls RunInContext runs its
        /// callback at once, because InVulkanContext is true at this point.
        /// </summary>
        private void RunInContextActions()
        {
            lock (_inContextActions)
            {
                foreach (var action in _inContextActions)
                {
                    try { action(); }
                    catch (Exception) { }
                }

                if (_inContextActions.Count > 0)
                {
                    _inContextActions.Clear();
                }
            }
        }

        /// <summary>
        /// Any of the three triggers rebuilds the swapchain and asks for another frame. The result
        /// is still passed to AssertSuccess afterwards.
        /// </summary>
        private void CheckPresentResult(VkResult result)
        {
            if (result == VkResult.ErrorOutOfDateKHR || _forceSwapchainRecreation || VulkanInstance.IsSwapchainRecreationRequired())
            {
                _forceSwapchainRecreation = false;
                RecreateSwapchain();
                RequestRefresh();
            }

            DVkHelpers.AssertSuccess(result, "Failed to present swap chain images!");
        }

        /// <summary>
        /// Returns false after a recreation so that OnDisplay abandons the frame, resetting the
        /// slot's acquire semaphore and invalidating the view so a new frame is drawn. Success and
        /// SuboptimalKHR both return true. Any other result disables the Vulkan user setting,
        /// reports swapchain and device details, and throws.
        /// </summary>
        private bool CheckSwapchainImageResult(VkResult result, uint frameInFlightIndex)
        {
            if (result == VkResult.ErrorOutOfDateKHR || VulkanInstance.IsSwapchainRecreationRequired() || _forceSwapchainRecreation)
            {
                _forceSwapchainRecreation = false;
                VulkanInstance.Swapchain.ResetSemaphore(frameInFlightIndex);
                RecreateSwapchain();
                RequestRefresh();
                Refresh();
                return false;
            }

            if(result == VkResult.Success || result == VkResult.SuboptimalKHR)
			{
                return true;
			}

            const string errorMessage = "Failed to acquire Swapchain image with the error code: ";

            VulkanUtilities.IsVulkanUserEnabled = false;

            var theErrorCode = new List<string>
            {
                $"There are {VulkanInstance.Swapchain.SwapchainImages.Length} images in the swapchain and the imageIndex is {_imageIndex}",
                $"The size of the Swapchain image is {VulkanInstance.Swapchain.IdentityDisplayExtent.width} / {VulkanInstance.Swapchain.IdentityDisplayExtent.height}",
                $"The size of the Vulkan instance is {VulkanInstance.Width} / {VulkanInstance.Height}",
                $"The Swapchain image is rotated by {VulkanInstance.Swapchain.PreRotation} degree ",
                $"The Vulkan physical device is NULL: {VulkanInstance.PhysicalDevice == VkPhysicalDevice.Null}",
                $"The Vulkan logical device is NULL: {VulkanInstance.Device == VkDevice.Null}",
            };

            if (Application.Current is ExtendedApplication extendedApplication)
            {
                theErrorCode.Add($"The FieldApp is running in the foreground: {extendedApplication.IsAppInForeground}");
            }

            CrashReporting.ReportError($"{errorMessage + result}", theErrorCode.ToArray());

            throw new Exception("Failed to acquire swap chain image!");
        }

        /// <summary>
        /// Waits for idle first so that nothing in flight uses the old swapchain. Queued actions
        /// such as an MSAA sample-count change run before the rebuild, so the new swapchain picks
        /// them up. Every sub-renderer that exists then receives the instance again through
        /// SetInstance.
        /// </summary>
        private void RecreateSwapchain()
        {
            VulkanInstance.Device.WaitForQueuesToIdle();

            lock (_atSwapchainRecreationActions)
            {
                foreach (var action in _atSwapchainRecreationActions)
                {
                    try { action(); }
                    catch (Exception) { }
                }

                if (_atSwapchainRecreationActions.Count > 0)
                {
                    _atSwapchainRecreationActions.Clear();
                }
            }

            if (_renderGraph != null)
			{
                VulkanInstance.InitializeDefaultSwapchain(_renderGraph.SwapchainImageResource);
            }
			else
			{
                VulkanInstance.InitializeDefaultSwapchain(null);
            }

            _meshDC2Renderer?.SetInstance(VulkanInstance);
            _mesh2DRenderer?.SetInstance(VulkanInstance);
            _quadTileRenderer?.SetInstance(VulkanInstance);
            _quadRenderer?.SetInstance(VulkanInstance);
            _fullScreenQuadRenderer?.SetInstance(VulkanInstance);
        }

        /// <summary>
        /// Only sets a flag and queues the optional action. The rebuild happens at the next acquire
        /// or present check inside OnDisplay.
        /// </summary>
        public void QuerySwapchainRecreation(Action? a = null)
        {
            _forceSwapchainRecreation = true;

            if (a != null)
            {
                lock (_atSwapchainRecreationActions)
                {
                    _atSwapchainRecreationActions.Add(a);
                }
            }
        }

        public IInstrumentation GetInstrumentation()
        {
            return _instrumentation;
        }

        public void EnableInstrumentation()
        {
            _enableInstrumentation = true;
        }

        public void DisableInstrumentation()
        {
            _enableInstrumentation = false;
        }

        /// <summary>
        /// Called before every frame. A zero timestampValidBits means the graphics queue family
        /// does not support timestamps, so the dummy is used in that case or when instrumentation
        /// is turned off. The method returns early when the current object is already of the
        /// required kind, and it disposes a real instrumentation object before replacing it.
        /// </summary>
        private void SetInstrumentation()
        {
            var availableQueries  = VulkanInstance.QueueFamilies.GraphicsFamilyProperties.timestampValidBits;
            
            if (!_enableInstrumentation || availableQueries == 0)
            {
                if (_instrumentation is VulkanInstrumentationDummy)
                {
                    return;
                }

                if (_instrumentation is DVkInstrumentation)
                {
                    _instrumentation.Dispose(VulkanInstance.Device);
                }

                _instrumentation = new VulkanInstrumentationDummy();
            }
            else
            {
                if (_instrumentation is DVkInstrumentation)
                {
                    return;
                }

                _instrumentation = new DVkInstrumentation();
                _instrumentation.Init(VulkanInstance, FramesInFlight);
			}
        }

        /// <summary>
        /// Returns false only when there is no view. Otherwise it invalidates the Android renderer
        /// so that a new draw is scheduled.
        /// </summary>
        public bool Refresh()
        {
            if (_dVkView == null)
            {
                return false;
            }

            (_dVkView.GetRenderer() as DVkViewRenderer)?.Invalidate();
            return true;
        }

        private void SetHasRenderLoopTrue()
        {
            if (_dVkView != null)
            {
                _dVkView.HasRenderLoop = true;
            }
        }

        /// <summary>
        /// If the view is null, the property read throws and the exception is swallowed. If the
        /// flag still reads false after being set directly, setting it is queued for the next
        /// frame.
        /// </summary>
        public void RequestRefresh()
        {
            try
            {
                SetHasRenderLoopTrue();
                if (!_dVkView.HasRenderLoop)
                {
                    RunInContext(SetHasRenderLoopTrue);
                }
            }
            catch (Exception) { }
        }

        public void PauseRenderLoop() => _dVkView.OnPaused = true;

        public void ResumeRenderLoop() => _dVkView.OnPaused = false;

        public double PhysicalPixelScale() => Utils.PixelDensity;

        /// <summary>
        /// Runs the action at once on the thread that is recording a frame, and otherwise queues it
        /// for the next DeprecatedOnDisplay. Either way, a redraw is requested.
        /// </summary>
        public void RunInContext(Action a)
        {
            if (InVulkanContext)
            {
                a();
            }
            else
            {
                lock (_inContextActions)
                {
                    _inContextActions.Add(a);
                }
            }

            Refresh();
        }

        /// <summary>
        /// Registers the texture at once when the instance exists. Otherwise it defers registration
        /// to OnInstanceReady, while the caller still gets the texture object back right away.
        /// </summary>
        public Texture CreateTexture(Stream data, string source)
        {
            var texture = new VkTexture(data, source);

            if (VulkanInstance != null)
            {
                VulkanInstance.TextureManager.RegisterTexture(texture);
            }
            else
            {
                _unregisteredTextures.Add(texture);
            }

            return texture;
        }

        public void Clear(float r, float g, float b, bool depthStencil = false)
        {

        }

        public void SetBlending(bool enable)
        {

        }

        public void SetDepthTesting(bool enable)
        {

        }

        public void SetDepthClearValue()
        {
            _depthClearValue = _shouldMaskZones ? 0.0f : 1.0f;
        }

        public void SetStencilHandler(List<PolygonOverlayElement>? zonePolygons)
        {
        }

        public void SetDrawing2DInfo(AABS bounds, double zoomLevel, double scale)
        {
            _drawing2DInfo = new()
            {
                MapSpaceBBox = bounds,
                ZoomLevel = zoomLevel,
                PixelScale = scale
            };
        }

        /// <summary>
        /// Reads the pixels of the most recently acquired swapchain image. The rows are mirrored in
        /// X when the surface transform is Rotate270.
        /// </summary>
        public byte[] BackBufferToJpeg()
        {
            var bytes = DVkHelpers.ReadPixels(VulkanInstance, _imageIndex, invertedY: false, invertedX: VulkanInstance.TransformFlag == SurfaceTransformFlagsKHR.Rotate270);
            return GLTexture.SaveAsJpeg(bytes, (int) VulkanInstance.Width, (int) VulkanInstance.Height);
        }

        public Texture BackBufferToTexture()
        {
            var pixels = DVkHelpers.ReadPixels(VulkanInstance, _imageIndex, invertedY: false, invertedX: VulkanInstance.TransformFlag == SurfaceTransformFlagsKHR.Rotate270);

            // Forces every fourth byte, starting at index 3, to fully opaque, assuming four bytes
            // per pixel. For a 2×1 image, bytes 3 and 7 become 255.
            for (var i = 3; i < pixels.Length; i += 4)
            {
                pixels[i] = 255;
            }

            var name = ResourceManager.GetResource(ResourceManager.Type.BackbufferToTexture);
            return VulkanInstance.TextureManager.RegisterTexture(name, pixels, VulkanInstance.Width, VulkanInstance.Height);
        }

        public bool HasRecreatedSwapChain()
        {
            return VulkanInstance.SwapchainRecreated;
        }

        public void RenderQuadsTiles(TexturedQuad[] quads, object commandBuffer)
        {
            if (quads.Length == 0)
            {
                return;
            }

            // Created on first use. It is the only quad renderer that masks zones, and it keeps
            // the flag that was current when it was created.
            _quadTileRenderer ??= new QuadRenderer(VulkanInstance, _shouldMaskZones);
            _quadTileRenderer.Render(quads, (VkCommandBuffer)commandBuffer);
        }

        public void RenderQuads(TexturedQuad[] quads, object commandBuffer)
        {
            if (quads.Length == 0)
            {
                return;
            }

            _quadRenderer ??= new QuadRenderer(VulkanInstance, false);
            _quadRenderer.Render(quads, (VkCommandBuffer)commandBuffer);
        }

        public void RenderDc2Meshes(DC2Node dc2Node, object commandBuffer)
        {
            if (dc2Node == null)
            {
                return;
            }

            // _drawing2DInfo must have been set through SetDrawing2DInfo before the first DC2
            // render, because its bounds and zoom feed the viewport.
            _meshDC2Renderer ??= new MeshDC2RendererVk(VulkanInstance, _shouldMaskZones);

            _meshDC2Renderer.UpdateViewPort(_drawing2DInfo.MapSpaceBBox, _drawing2DInfo.ZoomLevel);

            _meshDC2Renderer.Render(dc2Node, (VkCommandBuffer)commandBuffer);
        }

        public void Render2DMeshes(Colored2DMeshBase[] meshes, object commandBuffer, bool doDepthTest, bool doBlending)
        {
            if (_mesh2DRenderer == null)
            {
                _mesh2DRenderer = new(VulkanInstance);
            }

            // Searching from the end, finds the last mesh whose texture is the rectangle or
            // back-buffer texture and swaps it into the final position so it is drawn last. For
            // example, [A, R, B] becomes [A, B, R]. Only one mesh is moved, and an array with a
            // single mesh is left unchanged.
            if (meshes.Length > 1)
            {
                var lastIndex = meshes.Length - 1;
                var last = meshes[lastIndex];
                for (var i = lastIndex; i >= 0; i--)
                {
                    if (meshes[i].Texture?.Source != ResourceManager.GetResource(ResourceManager.Type.rectangle_png) &&
                        meshes[i].Texture?.Source != ResourceManager.GetResource(ResourceManager.Type.BackbufferToTexture))
                    {
                        continue;
                    }

                    if (i == lastIndex)
                    {
                        break;
                    }

                    meshes[lastIndex] = meshes[i];
                    meshes[i] = last;
                    break;
                }
            }

            _mesh2DRenderer.Render(meshes, (VkCommandBuffer)commandBuffer, doDepthTest, doBlending);
        }

        public void RenderFullScreenQuad(object commandBuffer)
        {
            if (!_shouldMaskZones)
            {
                return;
            }

            _fullScreenQuadRenderer ??= new DVkFullScreenQuadRenderer(VulkanInstance);
            _fullScreenQuadRenderer.Render((VkCommandBuffer)commandBuffer);
        }

        public Colored2DMeshGPU UploadGpuMesh(Colored2DMesh mesh)
        {
            _mesh2DRenderer ??= new ColoredMesh2DRendererVk(VulkanInstance);
            return _mesh2DRenderer.UploadGPUMesh(mesh);
        }

        public void UploadGpuMesh(MeshBase mesh)
        {
            mesh.LoadGPUMesh(VulkanInstance);
        }

        public void UploadGpuGroup<T>(T group)
        {
            if (group is MeshGroup meshGroup)
            {
                meshGroup.LoadGPUTables(VulkanInstance);
            }

            if (group is TextGroup textGroup)
            {
                textGroup.LoadGPUTables(VulkanInstance);
            }
        }

        public void UploadGpuGroup(List<TextureMesh> meshes)
        {
            if (meshes is { Count: > 0 })
            {
                meshes.LoadGPUMesh(VulkanInstance);
            }
        }

        /// <summary>
        /// AvailMem is in bytes, and dividing by 1024 gives kilobytes. A reserve of 150,000 KB is
        /// subtracted, plus another 100,000 KB when the system reports low memory. For example,
        /// 2,000,000,000 bytes gives 1,953,125 KB, which becomes 1,803,125 KB, or 1,703,125 KB on
        /// low memory. The result can be negative.
        /// </summary>
        public int GetAvailableMemory()
        {
            var info = new Android.App.ActivityManager.MemoryInfo();
            Utils.ActivityManager.GetMemoryInfo(info);
            var availableMemory = (int)(info.AvailMem / 1024) - 150_000;
            return availableMemory - (info.LowMemory ? 100_000 : 0);
        }

        /// <summary>
        /// Acts only when one sample is in use and no measurement is running. The new sample count
        /// is applied inside the recreation action, after the device has gone idle.
        /// </summary>
        public void EnableMSAA()
        {
            if (VulkanInstance == null || VulkanInstance.MsaaSamples != VkSampleCountFlags.Count1Bit || _isMeasuring)
            {
                return;
            }

            QuerySwapchainRecreation(() =>
            {
                VulkanInstance.MsaaSamples = DVkHelpers.GetMaxUsableSampleCount(VulkanInstance.PhysicalDevice);
            });
        }

        public void DisableMSAA()
        {
            if (VulkanInstance == null || VulkanInstance.MsaaSamples == VkSampleCountFlags.Count1Bit)
            {
                return;
            }

            QuerySwapchainRecreation(() =>
            {
                VulkanInstance.MsaaSamples = VkSampleCountFlags.Count1Bit;
            });
        }

        public bool IsUsingRenderGraph()
        {
            return _isUsingRenderGraph;
        }

        /// <summary>
        /// Mirrors the view's IsVisible onto the native Android control. Invisible hides the
        /// control but keeps its layout space.
        /// </summary>
        private void ContentView_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName != "IsVisible")
                {
                    return;
                }

                if (_dVkView?.GetRenderer() is DVkViewRenderer { Control: not null } renderer)
                {
                    renderer.Control.Visibility = (sender as View).IsVisible
                        ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Invisible;
                }
            }
            catch (Exception) { }
        }
    }
}
