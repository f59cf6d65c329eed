/*
 * Describes the images a 2D frame draws into and adds the passes that use them to a RenderGraph.
 * Init stores the Vulkan instance and builds every attachment description, and the Add methods
 * then hand the graph passes built from those attachments, so Init must run before any of them.
 * Several logical attachments point at one swapchain-sized physical image: tiles clear it, DC2
 * passes get it as their resolve target, and overlay passes load it and draw on top. For a
 * screenshot, the tiles image is read as an input attachment, copied into its own image, moved to
 * shader-read layout and registered as a texture.
 */
using Common.Droid.VKRenderer.DVkCore;
using Vulkan;
using System;
using BimServer.Rendering.DC2;
using System.Collections.Generic;
using BimServer.Rendering.Base;
using Common.DependencyServices;
using System.Linq;
using Common.Overlay;
using System.Numerics;
using VulkanNative = Vulkan.VulkanNative;
using Common.Resources;
using Common.Droid.VKRenderer.DVkCore.PipelineObjects;

namespace Common.Droid.VKRenderer
{
	public class RenderGraphBuilder2D : IRenderGraphBuilder2D, IDisposable
	{
		/// <summary>
		/// Set by Init and read by every Add method and by the pass lambdas when they record, so it
		/// must be set before any pass is added.
		/// </summary>
		private DVkInstance _dVkInstance;

		/// <summary>
		/// Multisampled colour target shared by all DC2 passes; its samples are not stored (StoreOp
		/// DontCare), so only what reaches _mainResolveAttachment remains after the pass.
		/// </summary>
		RenderPassAttachment _dc2ColorAttachment;
		/// <summary>
		/// Has the same 4 samples as the DC2 colour target, because Vulkan requires the colour and
		/// depth attachments of one subpass to share a sample count.
		/// </summary>
		RenderPassAttachment _dc2DepthAttachment;
		/// <summary>
		/// Logical view of the main image that serves as the DC2 resolve target; overlay passes
		/// wait on writes to it.
		/// </summary>
		RenderPassAttachment _mainResolveAttachment;

		// Same physical image resource (but logically different)
		RenderPassAttachment _bitmapColorAttachment;
		RenderPassAttachment _textSignColorAttachment;
		RenderPassAttachment _texturedMeshColorAttachment;

		// Same physical image resource (but logically different)
		RenderPassAttachment _tilesColorAttachment;

		/// <summary>
		/// Single-sample image that the resolve, bitmap, text-sign, textured-mesh and tiles
		/// attachments all point at; their distinct names make each one a separate logical resource
		/// over it.
		/// </summary>
		PhysicalImageResource _mainPhysicalImageResource;
		/// <summary>
		/// Depth for tiles, overlays and screenshot passes; its physical description has the same
		/// name as the DC2 depth image, but Samples differs, so the two hash differently.
		/// </summary>
		RenderPassAttachment _mainDepthAttachment;

		/// <summary>
		/// Created on the first AddScreenshotRenderpass call and reused by later calls.
		/// </summary>
		RenderPassAttachment _screenShotAttachment;
		/// <summary>
		/// Second logical view of the screenshot image, created by AddLayoutTransitionRenderpass;
		/// AddOverlayElementsRenderPassesForScreenshot dereferences it, so that method needs an
		/// earlier AddScreenshotRenderpass call.
		/// </summary>
		RenderPassAttachment _screenshotAttachmentInShaderReadLayout;
		/// <summary>
		/// Struct whose Sets array stays null until the first screenshot pass is added; its first
		/// set is rewritten each time that pass records.
		/// </summary>
		DescriptorInfo _screenshotInputAttachmentDescriptorInfo;

		public RenderGraphBuilder2D()
		{
		}

		/// <summary>
		/// Must come before every other call, because ResetResourceDescriptions reads the swapchain
		/// format from the instance stored here.
		/// </summary>
		public void Init(DVkInstance dVkInstance, IRenderGraph iRenderGraph)
		{
			_dVkInstance = dVkInstance;
			ResetResourceDescriptions(iRenderGraph);
		}

		/// <summary>
		/// Rebuilds the main, DC2, overlay and tiles attachment descriptions from the current
		/// swapchain format. The screenshot attachments are not rebuilt, since they are only
		/// created while their fields are null.
		/// </summary>
		public void ResetResourceDescriptions(IRenderGraph iRenderGraph)
		{
			// A direct cast, so a graph that is not a RenderGraph throws InvalidCastException; the
			// Add methods cast the same way.
			var renderGraph = (RenderGraph)iRenderGraph;
			// SwapchainRelative with Width and Height 1.0 sizes the image to the full swapchain
			// extent, and InputAttachment usage lets the screenshot pass read the tiles output in
			// place.
			_mainPhysicalImageResource = new PhysicalImageResource
			{
				Name = "ColorOutputImage",
				Format = _dVkInstance.Swapchain.SwapChainImageFormat,
				UsageFlags = VkImageUsageFlags.TransferSrc | VkImageUsageFlags.TransferDst | VkImageUsageFlags.ColorAttachment | VkImageUsageFlags.InputAttachment,
				AttachmentSizeType = AttachmentSizeType.SwapchainRelative,
				Width = 1.0f,
				Height = 1.0f,
				Samples = VkSampleCountFlags.SampleCount1,
				Levels = 1,
				Layers = 1
			};
			// LoadOp DontCare, since the resolve writes every pixel; FinalLayout PresentSrcKHR
			// leaves the image ready to present.
			_mainResolveAttachment = new RenderPassAttachment()
			{
				ImageResource = new RenderPassImageResource
				{
					Name = "LogicalResolveOutput",
					PhysicalImageResource = _mainPhysicalImageResource
				},
				TransitionInfo = new ImageTransitionInfo
				{
					LoadOp = VkAttachmentLoadOp.DontCare,
					StoreOp = VkAttachmentStoreOp.Store,
					InitialLayout = VkImageLayout.ColorAttachmentOptimal,
					FinalLayout = VkImageLayout.PresentSrcKHR
				}
			};

			// Alpha blending: colour = src*srcAlpha + dst*(1-srcAlpha), and alpha = src alpha. For
			// example, red at alpha 0.25 over white gives (1, 0.75, 0.75) with alpha 0.25. The
			// bitmap, textured-mesh and tiles attachments repeat this state.
			_dc2ColorAttachment = new RenderPassAttachment()
			{
				ImageResource = new RenderPassImageResource()
				{
					Name = "DC2ColorOutput",
					PhysicalImageResource = new PhysicalImageResource()
					{
						Name = "MultisampledColorOutputImage",
						Format = _dVkInstance.Swapchain.SwapChainImageFormat,
						UsageFlags = VkImageUsageFlags.TransferSrc | VkImageUsageFlags.TransferDst | VkImageUsageFlags.ColorAttachment,
						AttachmentSizeType = AttachmentSizeType.SwapchainRelative,
						Width = 1.0f,
						Height = 1.0f,
						Samples = VkSampleCountFlags.SampleCount4,
						Levels = 1,
						Layers = 1
					}
				},
				TransitionInfo = new ImageTransitionInfo
				{
					LoadOp = VkAttachmentLoadOp.Clear,
					StoreOp = VkAttachmentStoreOp.DontCare,
					InitialLayout = VkImageLayout.Undefined,
					FinalLayout = VkImageLayout.ColorAttachmentOptimal
				},
				ColorBlendAttachmentState = new VkPipelineColorBlendAttachmentState
				{
					colorWriteMask = VkColorComponentFlags.R | VkColorComponentFlags.G | VkColorComponentFlags.B | VkColorComponentFlags.A,
					blendEnable = VkBool32.True,
					srcColorBlendFactor = VkBlendFactor.SrcAlpha,
					dstColorBlendFactor = VkBlendFactor.OneMinusSrcAlpha,
					colorBlendOp = VkBlendOp.Add,
					srcAlphaBlendFactor = VkBlendFactor.One,
					dstAlphaBlendFactor = VkBlendFactor.Zero,
					alphaBlendOp = VkBlendOp.Add,
				}
			};
			// Unlike the main depth attachment, StoreOp Store keeps its contents after a pass
			// ends.
			_dc2DepthAttachment = new RenderPassAttachment()
			{
				ImageResource = new RenderPassImageResource
				{
					Name = "LogicalDepthOutput",
					ImageAspectFlags = VkImageAspectFlags.Depth,

					PhysicalImageResource = new PhysicalImageResource
					{
						Name = "DepthOutputImage",
						Format = VkFormat.D32Sfloat,
						UsageFlags = VkImageUsageFlags.DepthStencilAttachment | VkImageUsageFlags.TransientAttachment,
						AttachmentSizeType = AttachmentSizeType.SwapchainRelative,
						Width = 1.0f,
						Height = 1.0f,
						Samples = VkSampleCountFlags.SampleCount4,
						Levels = 1,
						Layers = 1
					}
				},
				TransitionInfo = new ImageTransitionInfo
				{
					LoadOp = VkAttachmentLoadOp.Clear,
					StoreOp = VkAttachmentStoreOp.Store,
					InitialLayout = VkImageLayout.Undefined,
					FinalLayout = VkImageLayout.DepthStencilAttachmentOptimal
				},
				AttachmentRefLayout = VkImageLayout.DepthStencilAttachmentOptimal
			};

			// LoadOp Load keeps what earlier passes drew, so overlays are drawn on top of it.
			_bitmapColorAttachment = new RenderPassAttachment()
			{
				ImageResource = new RenderPassImageResource()
				{
					Name = "BitmapColorOutput",
					PhysicalImageResource = _mainPhysicalImageResource
				},
				TransitionInfo = new ImageTransitionInfo()
				{
					LoadOp = VkAttachmentLoadOp.Load,
					StoreOp = VkAttachmentStoreOp.Store,
					InitialLayout = VkImageLayout.Undefined,
					FinalLayout = VkImageLayout.PresentSrcKHR
				},
				ColorBlendAttachmentState = new VkPipelineColorBlendAttachmentState
				{
					colorWriteMask = VkColorComponentFlags.R | VkColorComponentFlags.G | VkColorComponentFlags.B | VkColorComponentFlags.A,
					blendEnable = VkBool32.True,
					srcColorBlendFactor = VkBlendFactor.SrcAlpha,
					dstColorBlendFactor = VkBlendFactor.OneMinusSrcAlpha,
					colorBlendOp = VkBlendOp.Add,
					srcAlphaBlendFactor = VkBlendFactor.One,
					dstAlphaBlendFactor = VkBlendFactor.Zero,
					alphaBlendOp = VkBlendOp.Add,
				}
			};
			// Another logical view of the main image; it sets no ColorBlendAttachmentState, unlike
			// the other attachments built here.
			_textSignColorAttachment = new RenderPassAttachment()
			{
				ImageResource = new RenderPassImageResource()
				{
					Name = "TextSignColorOutput",
					PhysicalImageResource = _mainPhysicalImageResource
				},
				TransitionInfo = new ImageTransitionInfo()
				{
					LoadOp = VkAttachmentLoadOp.Load,
					StoreOp = VkAttachmentStoreOp.Store,
					InitialLayout = VkImageLayout.Undefined,
					FinalLayout = VkImageLayout.PresentSrcKHR
				},
			};
			_texturedMeshColorAttachment = new RenderPassAttachment()
			{
				ImageResource = new RenderPassImageResource
				{
					Name = "TexturedMeshColorOutput",
					PhysicalImageResource = _mainPhysicalImageResource
				},
				TransitionInfo = new ImageTransitionInfo
				{
					LoadOp = VkAttachmentLoadOp.Load,
					StoreOp = VkAttachmentStoreOp.Store,
					InitialLayout = VkImageLayout.Undefined,
					FinalLayout = VkImageLayout.PresentSrcKHR
				},
				ColorBlendAttachmentState = new VkPipelineColorBlendAttachmentState
				{
					colorWriteMask = VkColorComponentFlags.R | VkColorComponentFlags.G | VkColorComponentFlags.B | VkColorComponentFlags.A,
					blendEnable = VkBool32.True,
					srcColorBlendFactor = VkBlendFactor.SrcAlpha,
					dstColorBlendFactor = VkBlendFactor.OneMinusSrcAlpha,
					colorBlendOp = VkBlendOp.Add,
					srcAlphaBlendFactor = VkBlendFactor.One,
					dstAlphaBlendFactor = VkBlendFactor.Zero,
					alphaBlendOp = VkBlendOp.Add,
				}
			};
			// Clear, so the tiles pass starts from the clear colour instead of the previous
			// contents.
			_tilesColorAttachment = new RenderPassAttachment()
			{
				ImageResource = new RenderPassImageResource
				{
					Name = "TilesColorOutput",
					PhysicalImageResource = _mainPhysicalImageResource
				},
				TransitionInfo = new ImageTransitionInfo
				{
					LoadOp = VkAttachmentLoadOp.Clear,
					StoreOp = VkAttachmentStoreOp.Store,
					InitialLayout = VkImageLayout.Undefined,
					FinalLayout = VkImageLayout.PresentSrcKHR
				},
				ColorBlendAttachmentState = new VkPipelineColorBlendAttachmentState
				{
					colorWriteMask = VkColorComponentFlags.R | VkColorComponentFlags.G | VkColorComponentFlags.B | VkColorComponentFlags.A,
					blendEnable = VkBool32.True,
					srcColorBlendFactor = VkBlendFactor.SrcAlpha,
					dstColorBlendFactor = VkBlendFactor.OneMinusSrcAlpha,
					colorBlendOp = VkBlendOp.Add,
					srcAlphaBlendFactor = VkBlendFactor.One,
					dstAlphaBlendFactor = VkBlendFactor.Zero,
					alphaBlendOp = VkBlendOp.Add,
				}
			};

			// Cleared at load and not stored (DontCare); TransientAttachment usage allows the
			// implementation to back it with lazily allocated memory.
			_mainDepthAttachment = new RenderPassAttachment()
			{
				ImageResource = new RenderPassImageResource
				{
					Name = "DepthOutput",
					ImageAspectFlags = VkImageAspectFlags.Depth,

					PhysicalImageResource = new PhysicalImageResource
					{
						Name = "DepthOutputImage",
						Format = VkFormat.D32Sfloat,
						UsageFlags = VkImageUsageFlags.DepthStencilAttachment | VkImageUsageFlags.TransientAttachment,
						AttachmentSizeType = AttachmentSizeType.SwapchainRelative,
						Width = 1.0f,
						Height = 1.0f,
						Samples = VkSampleCountFlags.SampleCount1,
						Levels = 1,
						Layers = 1
					}
				},
				TransitionInfo = new ImageTransitionInfo
				{
					LoadOp = VkAttachmentLoadOp.Clear,
					StoreOp = VkAttachmentStoreOp.DontCare,
					InitialLayout = VkImageLayout.Undefined,
					FinalLayout = VkImageLayout.DepthStencilAttachmentOptimal
				},
				AttachmentRefLayout = VkImageLayout.DepthStencilAttachmentOptimal
			};

			// Hands the shared main image to the graph as its swapchain image, once every
			// attachment that points at it has been described.
			renderGraph.PromotePhysicalImageResourceToSwapchain(_mainPhysicalImageResource);
		}

		/// <summary>
		/// Adds DC2 passes in the order line, face, glyph, then texture, all sharing the
		/// multisampled colour and depth pair and the resolve target.
		/// </summary>
		public void AddDc2RenderPasses(IRenderGraph iRenderGraph, DC2Node dc2Node)
		{
			// A null node adds no passes.
			if (dc2Node == null)
				return;

			var renderGraph = (RenderGraph)iRenderGraph;
			renderGraph.AddRenderPass(DC2GraphResources.GetDc2LineRenderPass(_dVkInstance, dc2Node, _dc2ColorAttachment, _dc2DepthAttachment, _mainResolveAttachment));
			renderGraph.AddRenderPass(DC2GraphResources.GetDc2FaceRenderPass(_dVkInstance, dc2Node, _dc2ColorAttachment, _dc2DepthAttachment, _mainResolveAttachment));
			renderGraph.AddRenderPass(DC2GraphResources.GetDc2GlyphRenderPass(_dVkInstance, dc2Node, _dc2ColorAttachment, _dc2DepthAttachment, _mainResolveAttachment));
			// SelectMany flattens the TextureMeshes of every group, and Any stops at the first
			// one; for example, groups holding 0 and 2 meshes add the texture pass.
			if (dc2Node.MeshGroups.SelectMany(x => x.TextureMeshes).Any())
				renderGraph.AddRenderPass(DC2GraphResources.GetDc2TextureRenderPass(_dVkInstance, dc2Node, _dc2ColorAttachment, _dc2DepthAttachment, _mainResolveAttachment));
		}

		/// <summary>
		/// Adds overlay passes in the order polygon, line, text sign, bitmap, textured mesh, each
		/// drawing over the main image with the single-sample depth.
		/// </summary>
		public void AddOverlayElementsRenderPasses(IRenderGraph iRenderGraph, IEnumerable<OverlayElementBase> overlayElements)
		{
			var renderGraph = (RenderGraph)iRenderGraph;
			// Write-after-write dependency on the resolve image: earlier colour writes must finish
			// before an overlay pass writes, so overlays land on top of DC2 output.
			var dependencies = new List<RenderPassImageDependency>()
			{
				new RenderPassImageDependency()
				{
					ImageResource = _mainResolveAttachment.ImageResource,
					SourceStageMask = VkPipelineStageFlags.ColorAttachmentOutput,
					DestinationStageMask = VkPipelineStageFlags.ColorAttachmentOutput,
					SourceAccessMask = VkAccessFlags.ColorAttachmentWrite,
					DestinationAccessMask = VkAccessFlags.ColorAttachmentWrite
				}
			};

			// OfType filters lazily, and each call gets the elements of one overlay type; all five
			// passes share this one dependency list.
			renderGraph.AddRenderPass(OverlayElementGraphResources.GetPolygonRenderPass(_dVkInstance, _bitmapColorAttachment, _mainDepthAttachment, overlayElements.OfType<PolygonOverlayElement>(), dependencies));
			renderGraph.AddRenderPass(OverlayElementGraphResources.GetLineRenderPass(_dVkInstance, _bitmapColorAttachment, _mainDepthAttachment, overlayElements.OfType<PolygonOverlayElement>(), dependencies));
			renderGraph.AddRenderPass(OverlayElementGraphResources.GetTextsignOverlayRenderPass(_dVkInstance, _textSignColorAttachment, _mainDepthAttachment, overlayElements.OfType<TextSignOverlayElement>(), dependencies));
			renderGraph.AddRenderPass(OverlayElementGraphResources.GetBitmapRenderPasses(_dVkInstance, _bitmapColorAttachment, _mainDepthAttachment, overlayElements.OfType<BitmapOverlayElement>(), dependencies));
			renderGraph.AddRenderPass(OverlayElementGraphResources.GetTexturedMeshRenderPasses(_dVkInstance, _texturedMeshColorAttachment, _mainDepthAttachment, overlayElements.OfType<TexturedMeshOverlayElement>(), dependencies));
		}

		/// <summary>
		/// Textured meshes go first, waiting on the screenshot image's shader-read view; polygons,
		/// lines, text signs and bitmaps follow, each waiting on textured-mesh colour writes.
		/// </summary>
		public void AddOverlayElementsRenderPassesForScreenshot(IRenderGraph iRenderGraph, IEnumerable<OverlayElementBase> overlayElements)
		{
			var renderGraph = (RenderGraph)iRenderGraph;

			// ByRegion scopes the wait to each framebuffer region, so a pixel waits only on writes
			// to its own region.
			var forTransparentOverlaysDependencies = new List<RenderPassImageDependency>()
			{
				new RenderPassImageDependency()
				{
					ImageResource = _texturedMeshColorAttachment.ImageResource,
					SourceStageMask = VkPipelineStageFlags.ColorAttachmentOutput,
					DestinationStageMask = VkPipelineStageFlags.ColorAttachmentOutput,
					SourceAccessMask = VkAccessFlags.ColorAttachmentWrite,
					DestinationAccessMask = VkAccessFlags.ColorAttachmentWrite,
					DependencyFlags = VkDependencyFlags.ByRegion
				}
			};

			// Colour-output writes to the screenshot image must be visible to fragment-shader
			// reads in the textured-mesh pass.
			var dependencies = new List<RenderPassImageDependency>()
			{
				new RenderPassImageDependency()
				{
					ImageResource = _screenshotAttachmentInShaderReadLayout.ImageResource,
					SourceStageMask = VkPipelineStageFlags.ColorAttachmentOutput,
					DestinationStageMask = VkPipelineStageFlags.FragmentShader,
					SourceAccessMask = VkAccessFlags.ColorAttachmentWrite,
					DestinationAccessMask = VkAccessFlags.ShaderRead,
					DependencyFlags = VkDependencyFlags.ByRegion
				}
			};

			renderGraph.AddRenderPass(OverlayElementGraphResources.GetTexturedMeshRenderPasses(_dVkInstance, _texturedMeshColorAttachment, _mainDepthAttachment, overlayElements.OfType<TexturedMeshOverlayElement>(), dependencies));
			renderGraph.AddRenderPass(OverlayElementGraphResources.GetPolygonRenderPass(_dVkInstance, _bitmapColorAttachment, _mainDepthAttachment, overlayElements.OfType<PolygonOverlayElement>(), forTransparentOverlaysDependencies));
			renderGraph.AddRenderPass(OverlayElementGraphResources.GetLineRenderPass(_dVkInstance, _bitmapColorAttachment, _mainDepthAttachment, overlayElements.OfType<PolygonOverlayElement>(), forTransparentOverlaysDependencies));
			renderGraph.AddRenderPass(OverlayElementGraphResources.GetTextsignOverlayRenderPass(_dVkInstance, _textSignColorAttachment, _mainDepthAttachment, overlayElements.OfType<TextSignOverlayElement>(), forTransparentOverlaysDependencies));
			renderGraph.AddRenderPass(OverlayElementGraphResources.GetBitmapRenderPasses(_dVkInstance, _bitmapColorAttachment, _mainDepthAttachment, overlayElements.OfType<BitmapOverlayElement>(), forTransparentOverlaysDependencies));
		}

		/// <summary>
		/// Adds one pass that draws each quad whose texture is available into the tiles attachment.
		/// </summary>
		public void AddTilesRenderPasses(IRenderGraph renderGraph, IEnumerable<TexturedQuad> texturedQuads)
		{
			var renderPass = new RenderPass
			{
				Name = "TilesRenderPass",
				PipelineInfo = new PipelineInfo
				{
					Shader = "QuadShader",
					DescriptorSetLayoutBindings = new VkDescriptorSetLayoutBinding[][] { new VkDescriptorSetLayoutBinding[] { new VkDescriptorSetLayoutBinding { binding = 0, descriptorType = VkDescriptorType.CombinedImageSampler, descriptorCount = 1, stageFlags = VkShaderStageFlags.Fragment } } },
					InputAssembly = new VkPipelineInputAssemblyStateCreateInfo
					{
						sType = VkStructureType.PipelineInputAssemblyStateCreateInfo,
						topology = VkPrimitiveTopology.TriangleList,
						primitiveRestartEnable = VkBool32.False
					},

					PushConstantRange = new VkPushConstantRange[] { new VkPushConstantRange { offset = 0, size = QuadVertPushConstant.Size, stageFlags = VkShaderStageFlags.Vertex } },
				},
				CommandBuffer = (VkPipeline pipeline, VkPipelineLayout pipelineLayout, VkCommandBuffer commandBuffer, Drawing2DInfo contextObj) =>
				{
					VulkanNative.vkCmdBindPipeline(commandBuffer, VkPipelineBindPoint.Graphics, pipeline);
					// texturedQuads is enumerated each time the lambda records, so a lazy sequence
					// is evaluated at that point; quads whose texture is not yet available are
					// skipped without a draw.
					foreach (var quad in texturedQuads)
					{
						if (_dVkInstance.TextureManager.IsTextureAvailable(quad.texture.Source))
						{
							var pushConstants = new QuadVertPushConstant
							{
								MVP = Matrix4x4.CreateRotationZ(_dVkInstance.Swapchain.PreRotation),
								Positions = new Vector4(quad.x1, quad.y1, quad.x2, quad.y2),
								UvCoords = new Vector4(quad.u1, quad.v1, quad.u2, quad.v2),
							};
							unsafe
							{
								// Pushes QuadVertPushConstant.Size bytes from the local struct to
								// the vertex stage at offset 0, matching the declared
								// PushConstantRange.
								VulkanNative.vkCmdPushConstants(commandBuffer, pipelineLayout, VkShaderStageFlags.Vertex, 0, QuadVertPushConstant.Size, &pushConstants);
							}
							// The as-cast yields null for anything that is not a VkTexture, and
							// that would throw here, so tile textures must be VkTexture instances.
							_dVkInstance.TextureManager.BindTexture((quad.texture as VkTexture).Source, commandBuffer, pipelineLayout);
							// Six vertices and one instance with no vertex buffer bound: two
							// triangles forming the quad from the pushed corners.
							VulkanNative.vkCmdDraw(commandBuffer, 6, 1, 0, 0);
						}
					}
				},
				ColorAttachments = new List<RenderPassAttachment> { _tilesColorAttachment }.AsReadOnly(),
				DepthAttachment = _mainDepthAttachment,
			};
			((RenderGraph)renderGraph).AddRenderPass(renderPass);
		}

		/// <summary>
		/// Copies the tiles image into a separate screenshot image through an input attachment,
		/// registers that image as the screenshot texture, then adds the layout-transition pass.
		/// </summary>
		public unsafe void AddScreenshotRenderpass(IRenderGraph renderGraph)
		{
			// Created once, so every screenshot pass uses the same physical description.
			if (_screenShotAttachment == null)
			{
				_screenShotAttachment = new RenderPassAttachment()
				{
					ImageResource = new RenderPassImageResource()
					{
						Name = "ScreenshotAttachment",
						PhysicalImageResource = new PhysicalImageResource()
						{
							Name = "ScreenshotOutput",
							Format = VkFormat.R8g8b8a8Unorm,
							AttachmentSizeType = AttachmentSizeType.SwapchainRelative,
							Width = 1.0f,
							Height = 1.0f,
							Samples = VkSampleCountFlags.SampleCount1,
							Levels = 1,
							Layers = 1,
							UsageFlags = VkImageUsageFlags.Sampled | VkImageUsageFlags.ColorAttachment | VkImageUsageFlags.InputAttachment
						}
					},
					TransitionInfo = new ImageTransitionInfo
					{
						LoadOp = VkAttachmentLoadOp.DontCare,
						StoreOp = VkAttachmentStoreOp.Store,
						InitialLayout = VkImageLayout.Undefined,
						FinalLayout = VkImageLayout.ShaderReadOnlyOptimal
					}
				};
			}

			// Null Sets means the descriptor info has not yet been created; it is allocated for a
			// fragment-stage input attachment.
			if (_screenshotInputAttachmentDescriptorInfo.Sets == null)
				_screenshotInputAttachmentDescriptorInfo = DVkHelpers.CreateDescriptorInfo(_dVkInstance.Device.Device, VkDescriptorType.InputAttachment, 1, 1, VkShaderStageFlags.Fragment);

			var renderPass = new RenderPass
			{
				Name = "ScreenshotRenderPass",
				PipelineInfo = new PipelineInfo
				{
					Shader = "InputAttachmentCopyShader",
					DescriptorSetLayoutBindings = new VkDescriptorSetLayoutBinding[][] { new VkDescriptorSetLayoutBinding[] { 
						new VkDescriptorSetLayoutBinding { binding = 0, descriptorType = VkDescriptorType.InputAttachment, descriptorCount = 1, stageFlags = VkShaderStageFlags.Fragment } } },
					InputAssembly = new VkPipelineInputAssemblyStateCreateInfo
					{
						sType = VkStructureType.PipelineInputAssemblyStateCreateInfo,
						topology = VkPrimitiveTopology.TriangleList,
						primitiveRestartEnable = VkBool32.False
					}
				},
				CommandBuffer = (VkPipeline pipeline, VkPipelineLayout pipelineLayout, VkCommandBuffer commandBuffer, Drawing2DInfo contextObj) =>
				{
					// Uses the acquired swapchain image index so the view matches the tiles image
					// drawn this frame.
					var inputAttachmentImageView = _dVkInstance.Device.ImageManager.RequestImageView(contextObj.FrameInFlightIndex, contextObj.SwapchainImageIndex, _tilesColorAttachment.ImageResource.PhysicalImageResource, VkImageAspectFlags.Color);
					var inputDescriptorImageInfo = new VkDescriptorImageInfo
					{
						imageLayout = VkImageLayout.ShaderReadOnlyOptimal,
						imageView = inputAttachmentImageView,
						sampler = _dVkInstance.TextureManager.CreateTextureSampler()
					};

					// Rewrites the single set on every recording, pointing binding 0 at this
					// frame's view.
					var writeDescriptorSet = new VkWriteDescriptorSet
					{
						sType = VkStructureType.WriteDescriptorSet,
						dstSet = _screenshotInputAttachmentDescriptorInfo.Sets[0],
						dstBinding = 0,
						dstArrayElement = 0,
						descriptorType = VkDescriptorType.InputAttachment,
						descriptorCount = 1,
						pImageInfo = &inputDescriptorImageInfo
					};
					VulkanNative.vkUpdateDescriptorSets(_dVkInstance.Device, 1, ref writeDescriptorSet, 0, null);

					VulkanNative.vkCmdBindPipeline(commandBuffer, VkPipelineBindPoint.Graphics, pipeline);
					VulkanNative.vkCmdBindDescriptorSets(commandBuffer, VkPipelineBindPoint.Graphics, pipelineLayout, 0, 1, ref _screenshotInputAttachmentDescriptorInfo.Sets[0], 0, IntPtr.Zero);
					// Three vertices with no vertex buffer: one triangle, drawn by the copy shader
					// that reads the input attachment.
					VulkanNative.vkCmdDraw(commandBuffer, 3, 1, 0, 0);

					// Replaces the screenshot attachment in the descriptor collection
					var requestedImage = _dVkInstance.Device.ImageManager.RequestImageViewAndImage(contextObj.FrameInFlightIndex, 0, _screenShotAttachment.ImageResource.PhysicalImageResource, VkImageAspectFlags.Color);
					var allocatedImage = requestedImage.Item1;
					var imageView = requestedImage.Item2;
					// Registered with the swapchain's width and height as a combined image sampler
					// for the fragment stage.
					_dVkInstance.TextureManager.RegisterTexture(ResourceManager.GetResource(ResourceManager.Type.Screenshot), allocatedImage, imageView, (int)_dVkInstance.Swapchain.Width, (int)_dVkInstance.Swapchain.Height, VkDescriptorType.CombinedImageSampler, VkShaderStageFlags.Fragment);
				},
				ColorAttachments = new List<RenderPassAttachment> { _screenShotAttachment }.AsReadOnly(),
				DepthAttachment = _mainDepthAttachment,
				InputAttachment = _tilesColorAttachment,
				Dependencies = new List<RenderPassImageDependency> { new RenderPassImageDependency
				{
					// Tiles colour writes must finish before fragment-shader reads; ByRegion fits,
					// because an input attachment reads only its own pixel.
					ImageResource = _tilesColorAttachment.ImageResource,
					SourceStageMask = VkPipelineStageFlags.ColorAttachmentOutput,
					DestinationStageMask = VkPipelineStageFlags.FragmentShader,
					SourceAccessMask = VkAccessFlags.ColorAttachmentWrite,
					DestinationAccessMask = VkAccessFlags.ShaderRead,
					DependencyFlags = VkDependencyFlags.ByRegion
				}}.AsReadOnly(),
			};
			((RenderGraph)renderGraph).AddRenderPass(renderPass);
			// Always added right after the screenshot pass; on first use it also creates
			// _screenshotAttachmentInShaderReadLayout.
			AddLayoutTransitionRenderpass(renderGraph);
		}

		/// <summary>
		/// Adds a pass with an empty command buffer whose only effect is the layout change of its
		/// attachment: the screenshot image, under a second logical name, ends in
		/// ShaderReadOnlyOptimal. It reads _screenShotAttachment, so it must follow
		/// AddScreenshotRenderpass.
		/// </summary>
		public void AddLayoutTransitionRenderpass(IRenderGraph renderGraph)
		{
			if (_screenshotAttachmentInShaderReadLayout == null)
			{
				_screenshotAttachmentInShaderReadLayout = new RenderPassAttachment()
				{
					ImageResource = new RenderPassImageResource
					{
						Name = "ScreenshotAttachmentInShaderReadLayout",
						PhysicalImageResource = _screenShotAttachment.ImageResource.PhysicalImageResource,
					},
					TransitionInfo = new ImageTransitionInfo
					{
						LoadOp = VkAttachmentLoadOp.DontCare,
						StoreOp = VkAttachmentStoreOp.Store,
						InitialLayout = VkImageLayout.Undefined,
						FinalLayout = VkImageLayout.ShaderReadOnlyOptimal
					},
					AttachmentRefLayout = VkImageLayout.ShaderReadOnlyOptimal
				};
			}

			var renderPass = new RenderPass
			{
				Name = "TransitionAttachmentLayout",
				PipelineInfo = new PipelineInfo
				{
					Shader = "EmptyShader",
					InputAssembly = new VkPipelineInputAssemblyStateCreateInfo
					{
						sType = VkStructureType.PipelineInputAssemblyStateCreateInfo,
						topology = VkPrimitiveTopology.TriangleList,
						primitiveRestartEnable = VkBool32.False
					}
				},
				CommandBuffer = (VkPipeline pipeline, VkPipelineLayout pipelineLayout, VkCommandBuffer commandBuffer, Drawing2DInfo contextObj) =>
				{
				},
				ColorAttachments = new List<RenderPassAttachment> { _screenshotAttachmentInShaderReadLayout }.AsReadOnly(),
				DepthAttachment = _mainDepthAttachment,
				Dependencies = new List<RenderPassImageDependency> { new RenderPassImageDependency
				{
					// Colour writes to the screenshot image must finish before this pass's
					// colour-attachment reads.
					ImageResource = _screenShotAttachment.ImageResource,
					SourceStageMask = VkPipelineStageFlags.ColorAttachmentOutput,
					DestinationStageMask = VkPipelineStageFlags.ColorAttachmentOutput,
					SourceAccessMask = VkAccessFlags.ColorAttachmentWrite,
					DestinationAccessMask = VkAccessFlags.ColorAttachmentRead,
					DependencyFlags = VkDependencyFlags.ByRegion
				}}.AsReadOnly(),
			};
			((RenderGraph)renderGraph).AddRenderPass(renderPass);
		}

		/// <summary>
		/// Releases the screenshot descriptor info, the only Vulkan object this class creates
		/// directly.
		/// </summary>
		public void Dispose()
		{
			_screenshotInputAttachmentDescriptorInfo.Dispose(_dVkInstance.Device.Device);
		}
	}
}
