/*
 * Builds the Vulkan render pass descriptions that draw overlay elements: text signs, filled
 * polygons, lines, bitmaps and textured meshes. Each factory returns a RenderPass that pairs a
 * PipelineInfo (shader name, vertex layout, push constant ranges, descriptor bindings, depth and
 * topology state) with a CommandBuffer callback that records the draws. Every callback binds the
 * pipeline, then for each drawable mesh or quad rotates by the swapchain's PreRotation, pushes
 * vertex and fragment constants at offsets that match the declared ranges, binds textures where
 * needed and draws. The lambdas capture the element sequences, so those sequences are enumerated
 * each time a callback runs, not when the pass is built. The explicit-layout structs at the end
 * fix the byte layouts that those ranges and pushes depend on.
 */
namespace Common.Droid.VKRenderer
{
	using Common.DependencyServices;
	using Common.Droid.VKRenderer.DVkCore;
	using Common.Overlay;
	using static Common.Resources.ResourceManager;
	using System.Collections.Generic;
	using System.Linq;
	using System.Numerics;
	using System.Runtime.InteropServices;
	using Vulkan;
	using VkCommandBuffer = Vulkan.VkCommandBuffer;

	public static class OverlayElementGraphResources
	{

		/// <summary>
		/// Triangle list with no primitive restart, shared by the text sign, polygon, bitmap and
		/// textured mesh passes; the line pass declares its own strip topology instead.
		/// </summary>
		private static readonly VkPipelineInputAssemblyStateCreateInfo s_inputAssembly = new VkPipelineInputAssemblyStateCreateInfo
		{
			sType = VkStructureType.PipelineInputAssemblyStateCreateInfo,
			topology = VkPrimitiveTopology.TriangleList,
			primitiveRestartEnable = false
		};

		/// <summary>
		/// LessOrEqual lets a fragment at the same depth as one already written pass, so among
		/// overlapping draws at equal depth the later one wins. Only the text sign and line passes
		/// set this state.
		/// </summary>
		private static readonly VkPipelineDepthStencilStateCreateInfo s_depthStencil = new VkPipelineDepthStencilStateCreateInfo
		{
			sType = VkStructureType.PipelineDepthStencilStateCreateInfo,
			depthTestEnable = true,
			depthWriteEnable = true,
			depthCompareOp = VkCompareOp.LessOrEqual,
			depthBoundsTestEnable = false,
			minDepthBounds = 0,
			maxDepthBounds = 1,
			stencilTestEnable = false
		};

		/// <summary>
		/// One descriptor set holding a single combined image sampler at binding 0 for the fragment
		/// stage. The text sign, bitmap and textured mesh passes share it and fill it per draw
		/// through TextureManager.BindTexture.
		/// </summary>
		private static readonly VkDescriptorSetLayoutBinding[][] s_descriptorSetLayoutBindings =
		{
			new[]
			{
				new VkDescriptorSetLayoutBinding
				{
					binding = 0,
					descriptorType = VkDescriptorType.CombinedImageSampler,
					descriptorCount = 1,
					stageFlags = VkShaderStageFlags.Fragment
				}
			}
		};

		/// <summary>
		/// For each element, draws every sign's triangle mesh first and then the element's text
		/// mesh, so text lands on top of its own signs at equal depth.
		/// </summary>
		public static RenderPass GetTextsignOverlayRenderPass(
			DVkInstance instance,
			RenderPassAttachment colorAttachment,
			RenderPassAttachment depthAttachment,
			IEnumerable<TextSignOverlayElement> textSignOverlayElements,
			List<RenderPassImageDependency> dependencies)
		{
			return new RenderPass
			{
				Name = "TextSignRenderPass",
				PipelineInfo = new PipelineInfo
				{
					Shader = "SignShader",
					VertexDescriptions = new[]
					{
						new VkVertexInputBindingDescription
						{
							// Two vertex buffers: binding 0 carries three floats per vertex
							// (12-byte stride) read at location 0, and binding 1 carries four
							// floats per vertex (16-byte stride) read at location 1.
							binding = 0,
							inputRate = VkVertexInputRate.Vertex,
							stride = sizeof(float) * 3
						},
						new VkVertexInputBindingDescription
						{
							binding = 1,
							inputRate = VkVertexInputRate.Vertex,
							stride = sizeof(float) * 4
						}
					},
					AttributeDescriptions = new[]
					{
						new VkVertexInputAttributeDescription
						{
							format = VkFormat.R32g32b32Sfloat,
							binding = 0,
							location = 0,
							offset = 0
						},
						new VkVertexInputAttributeDescription
						{
							format = VkFormat.R32g32b32a32Sfloat,
							binding = 1,
							location = 1,
							offset = 0
						}
					},
					PushConstantRange = new[]
					{
						new VkPushConstantRange
						{
							// The vertex range covers bytes from 0 up to
							// TextSignPushConstantVert.Size, and the fragment range starts right
							// after it. The two vkCmdPushConstants calls in Draw2DMesh use the
							// same offsets and sizes, so a change to either struct moves both the
							// ranges and the pushes.
							offset = 0,
							size = TextSignPushConstantVert.Size,
							stageFlags = VkShaderStageFlags.Vertex
						},
						new VkPushConstantRange
						{
							offset = TextSignPushConstantVert.Size,
							size = TextSignPushConstantFrag.Size,
							stageFlags = VkShaderStageFlags.Fragment
						}
					},
					DepthStencil = s_depthStencil,
					DescriptorSetLayoutBindings = s_descriptorSetLayoutBindings,
					InputAssembly = s_inputAssembly
				},
				CommandBuffer = (pipeline, pipelineLayout, commandBuffer, contextObj) =>
				{
					VulkanNative.vkCmdBindPipeline(commandBuffer, VkPipelineBindPoint.Graphics, pipeline);
					foreach (TextSignOverlayElement element in textSignOverlayElements)
					{
						foreach (TextSignOverlayElement.Sign sign in element.Signs)
						{
							// The explicit cast throws if TriangleMesh is some other mesh type. A
							// null mesh casts to null and is then skipped by Draw2DMesh.
							Draw2DMesh((Colored2DMeshVk) sign.TriangleMesh, commandBuffer, pipelineLayout);
						}
						// The type pattern already rejects a null text mesh. A DrawingMode of None
						// hides the text while the signs are still drawn.
						if (element.TextMeshGPU is Colored2DMeshVk textMesh && element.DrawingMode != TextDrawingMode.None)
						{
							Draw2DMesh(textMesh, commandBuffer, pipelineLayout);
						}
					}
					return;

					// The parameters shadow the enclosing lambda's command buffer and layout.
					// instance is captured to supply the pre-rotation and the texture manager.
					void Draw2DMesh(Colored2DMeshVk mesh, VkCommandBuffer commandBuffer1, VkPipelineLayout pipelineLayout1)
					{
						if (mesh == null) return;
						// The mesh's own 2D transform is multiplied by a rotation built from the
						// swapchain PreRotation, and the result is widened into a Matrix3X4 for
						// the push constant.
						var pushConstant = new TextSignPushConstantVert()
						{
							Transform = new Matrix3X4(mesh.Transform.Value * RalsaRo.Geometry2D.Float3x3.CreateRotation(instance.Swapchain.PreRotation)),
							ClipSize = new Vector2(mesh.ClipSize.X, mesh.ClipSize.Y)
						};

						// Both colours are unpacked from packed uints by UintToRgba. texSize
						// passes the texture's Width and Height to the fragment stage.
						var fragUniform = new TextSignPushConstantFrag
						{
							Color        = UintToRgba(mesh.Color),
							BorderColor  = UintToRgba(mesh.BorderColor),
							texSize      = new Vector2(mesh.Texture.Width, mesh.Texture.Height),
						};

						// Sets the pipeline push constants
						mesh.Bind(commandBuffer1, pipelineLayout1);
						// The texture must be a VkTexture, because its Source is what the texture
						// manager binds into the sampler set.
						instance.TextureManager.BindTexture(((VkTexture) mesh.Texture).Source, commandBuffer1, pipelineLayout1);
						unsafe
						{
							// Both pushes are recorded before mesh.Draw, so the draw sees this
							// mesh's values and not those of the previous mesh.
							VulkanNative.vkCmdPushConstants(commandBuffer1, pipelineLayout1, VkShaderStageFlags.Vertex, 0, TextSignPushConstantVert.Size, &pushConstant);
							VulkanNative.vkCmdPushConstants(commandBuffer1, pipelineLayout1, VkShaderStageFlags.Fragment, TextSignPushConstantVert.Size, TextSignPushConstantFrag.Size, &fragUniform);
						}

						mesh.Draw(commandBuffer1);
					}
				},
				ColorAttachments = new List<RenderPassAttachment> { colorAttachment }.AsReadOnly(),
				DepthAttachment = depthAttachment,
				Dependencies = dependencies.AsReadOnly()
			};
		}

		/// <summary>
		/// Flat-coloured triangle meshes: only positions are used as vertex input, and the colour
		/// comes from a push constant. This pass sets no descriptor set layout and no depth state.
		/// </summary>
		public static RenderPass GetPolygonRenderPass(
			DVkInstance instance,
			RenderPassAttachment colorAttachment,
			RenderPassAttachment depthAttachment,
			IEnumerable<PolygonOverlayElement> polygonOverlayElements,
			List<RenderPassImageDependency> dependencies)
		{
			return new RenderPass
			{
				Name = "PolygonTriangleRenderPass",
				PipelineInfo = new PipelineInfo
				{
					Shader = "PolygonShader",
					VertexDescriptions = new[]
					{
						new VkVertexInputBindingDescription
						{
							binding = 0,
							inputRate = VkVertexInputRate.Vertex,
							stride = sizeof(float) * 3,
						}
					},
					AttributeDescriptions = new[]
					{
						new VkVertexInputAttributeDescription
						{
							format = VkFormat.R32g32b32Sfloat,
							binding = 0,
							location = 0,
							offset = 0,
						}
					},
					PushConstantRange = new[]
					{
						new VkPushConstantRange
						{
							// Matrix3X4.Size bytes go to the vertex stage, and a 16-byte colour
							// (four floats) follows immediately for the fragment stage.
							offset = 0,
							size = Matrix3X4.Size,
							stageFlags = VkShaderStageFlags.Vertex,
						},
						new VkPushConstantRange
						{
							offset = Matrix3X4.Size,
							size = sizeof(float) * 4,
							stageFlags = VkShaderStageFlags.Fragment,
						}
					},
					InputAssembly = s_inputAssembly
				},
				CommandBuffer = (pipeline, pipelineLayout, commandBuffer, _) =>
				{
					VulkanNative.vkCmdBindPipeline(commandBuffer, VkPipelineBindPoint.Graphics, pipeline);
					foreach (PolygonOverlayElement element in polygonOverlayElements)
					{
						// Elements whose TriangleMesh is null or not a Colored2DMeshVk are skipped
						// without error.
						if (element.TriangleMesh is Colored2DMeshVk mesh)
						{
							// The inner braces below only open a scope; the transform is the mesh
							// transform times the PreRotation rotation, as in the other passes.
							var pushConstant = new Matrix3X4(mesh.Transform.Value * RalsaRo.Geometry2D.Float3x3.CreateRotation(instance.Swapchain.PreRotation));
							{
								Vector4 color = UintToRgba(mesh.Color);
								mesh.Bind(commandBuffer, pipelineLayout);
								unsafe
								{
									VulkanNative.vkCmdPushConstants(commandBuffer, pipelineLayout, VkShaderStageFlags.Vertex, 0, Matrix3X4.Size, &pushConstant);
									// The Vector4 is pushed directly; its 16 bytes match the
									// sizeof(float) * 4 range declared above.
									VulkanNative.vkCmdPushConstants(commandBuffer, pipelineLayout, VkShaderStageFlags.Fragment, Matrix3X4.Size, sizeof(float) * 4, &color);
								}
							}

							mesh.Draw(commandBuffer);
						}
					}
				},
				ColorAttachments = new List<RenderPassAttachment> { colorAttachment }.AsReadOnly(),
				DepthAttachment = depthAttachment,
				Dependencies = dependencies.AsReadOnly()
			};
		}

		/// <summary>
		/// Draws each element's LineMesh as a triangle strip with primitive restart enabled, using
		/// a different shader from the polygon pass even though both take PolygonOverlayElement.
		/// </summary>
		public static RenderPass GetLineRenderPass(
			DVkInstance instance,
			RenderPassAttachment colorAttachment,
			RenderPassAttachment depthAttachment,
			IEnumerable<PolygonOverlayElement> lineOverlayElements,
			List<RenderPassImageDependency> dependencies)
		{
			return new RenderPass
			{
				Name = "LineRenderPass",
				PipelineInfo = new PipelineInfo
				{
					Shader = "LineShader",
					DescriptorSetLayoutBindings = new []
					{
						new[]
						{
							new VkDescriptorSetLayoutBinding
							{
								// This pass declares no vertex input bindings, so the vertex stage
								// reads its data from this storage buffer at binding 0.
								binding = 0,
								descriptorType = VkDescriptorType.StorageBuffer,
								descriptorCount = 1,
								stageFlags = VkShaderStageFlags.Vertex,
							}
						}
					},
					PushConstantRange = new[]
					{
						new VkPushConstantRange
						{
							offset = 0,
							size = LinePushConstantVert.Size,
							stageFlags = VkShaderStageFlags.Vertex,
						},
						new VkPushConstantRange
						{
							offset = LinePushConstantVert.Size,
							size = sizeof(float) * 4,
							stageFlags = VkShaderStageFlags.Fragment,
						}
					},
					// Input assembly settings
					InputAssembly = new VkPipelineInputAssemblyStateCreateInfo
					{
						sType = VkStructureType.PipelineInputAssemblyStateCreateInfo,
						topology = VkPrimitiveTopology.TriangleStrip,
						primitiveRestartEnable = true,
					},
					DepthStencil = s_depthStencil,
				},
				CommandBuffer = (pipeline, pipelineLayout, commandBuffer, _) =>
				{
					VulkanNative.vkCmdBindPipeline(commandBuffer, VkPipelineBindPoint.Graphics, pipeline);
					foreach (PolygonOverlayElement element in lineOverlayElements)
					{
						if (element.LineMesh is Colored2DMeshVk mesh)
						{
							// ClipSize is reused here: X is sent as the vertex count and Y as the
							// line thickness, both as floats.
							var pushConstant = new LinePushConstantVert
							{
								Transform = new Matrix3X4(mesh.Transform.Value * RalsaRo.Geometry2D.Float3x3.CreateRotation(instance.Swapchain.PreRotation)),
								VertexCount = mesh.ClipSize.X,
								Thickness = mesh.ClipSize.Y
							};

							// Only four floats of this struct are pushed, matching the fragment
							// range that starts at LinePushConstantVert.Size.
							var colorUniform = new ColoredMeshPushConstantFrag
							{
								Color = UintToRgba(mesh.Color),
							};

							// Sets the pipeline push constants
							mesh.Bind(commandBuffer, pipelineLayout);
							unsafe
							{
								VulkanNative.vkCmdPushConstants(commandBuffer, pipelineLayout, VkShaderStageFlags.Vertex, 0, LinePushConstantVert.Size, &pushConstant);
								VulkanNative.vkCmdPushConstants(commandBuffer, pipelineLayout, VkShaderStageFlags.Fragment, LinePushConstantVert.Size, sizeof(float) * 4, &colorUniform);
							}

							mesh.Draw(commandBuffer);
						}
					}
				},
				ColorAttachments = new List<RenderPassAttachment> { colorAttachment }.AsReadOnly(),
				DepthAttachment = depthAttachment,
				Dependencies = dependencies.AsReadOnly(),
			};
		}

		/// <summary>
		/// Draws each bitmap as one textured quad without any vertex buffer. Corner positions and
		/// UVs reach the vertex stage only through QuadVertPushConstant.
		/// </summary>
		public static unsafe RenderPass GetBitmapRenderPasses(
			DVkInstance instance,
			RenderPassAttachment colorAttachment,
			RenderPassAttachment depthAttachment,
			IEnumerable<BitmapOverlayElement> bitmapOverlayElements,
			List<RenderPassImageDependency> dependencies)
		{
			return new RenderPass
			{
				Name = "BitmapRenderPass",
				PipelineInfo = new PipelineInfo
				{
					Shader = "QuadShader",
					DescriptorSetLayoutBindings = s_descriptorSetLayoutBindings,
					PushConstantRange = new[]
					{
						new VkPushConstantRange
						{
							offset = 0,
							size = QuadVertPushConstant.Size,
							stageFlags = VkShaderStageFlags.Vertex,
						}
					},
					InputAssembly = s_inputAssembly
				},
				CommandBuffer = (pipeline, pipelineLayout, commandBuffer, contextObj) =>
				{
					VulkanNative.vkCmdBindPipeline(commandBuffer, VkPipelineBindPoint.Graphics, pipeline);
					// Flattens the per-element Bitmaps lists, keeping element order and then list
					// order.
					foreach (List<BitmapElement> bitmapElements in bitmapOverlayElements.Select(x => x.Bitmaps))
					{
						foreach (BitmapElement bitmapElement in bitmapElements)
						{
							// MVP is only a Z rotation by PreRotation. Positions packs the two
							// corners (x1, y1, x2, y2) and UvCoords the matching (u1, v1, u2, v2).
							var pushconstant = new QuadVertPushConstant
							{
								MVP = Matrix4x4.CreateRotationZ(instance.Swapchain.PreRotation),
								Positions = new Vector4(bitmapElement.TexturedQuad.x1, bitmapElement.TexturedQuad.y1, bitmapElement.TexturedQuad.x2, bitmapElement.TexturedQuad.y2),
								UvCoords = new Vector4(bitmapElement.TexturedQuad.u1, bitmapElement.TexturedQuad.v1, bitmapElement.TexturedQuad.u2, bitmapElement.TexturedQuad.v2)
							};

							VulkanNative.vkCmdPushConstants(commandBuffer, pipelineLayout, VkShaderStageFlags.Vertex, 0, QuadVertPushConstant.Size, &pushconstant);
							instance.TextureManager.BindTexture(((VkTexture) bitmapElement.TexturedQuad.texture).Source, commandBuffer, pipelineLayout);
							// Six vertices in a triangle list make two triangles, one instance per
							// bitmap.
							VulkanNative.vkCmdDraw(commandBuffer, 6, 1, 0, 0);
						}
					}
				},
				ColorAttachments = new List<RenderPassAttachment> { colorAttachment }.AsReadOnly(),
				DepthAttachment = depthAttachment,
				Dependencies = dependencies.AsReadOnly()
			};
		}

		/// <summary>
		/// Draws the textured triangle meshes of each element, using the shared sampler set for the
		/// texture and push constants for transform and colour.
		/// </summary>
		public static RenderPass GetTexturedMeshRenderPasses(
			DVkInstance instance,
			RenderPassAttachment colorAttachment,
			RenderPassAttachment depthAttachment,
			IEnumerable<TexturedMeshOverlayElement> texturedMeshOverlayElements,
			List<RenderPassImageDependency> dependencies)
		{
			return new RenderPass
			{
				Name = "TexturedMeshRenderPass",
				PipelineInfo = new PipelineInfo
				{
					Shader = "MeasureShader",
					DescriptorSetLayoutBindings = s_descriptorSetLayoutBindings,
					VertexDescriptions = new []
					{
						new VkVertexInputBindingDescription
						{
							binding = 0,
							inputRate = VkVertexInputRate.Vertex,
							stride = sizeof(float) * 3
						},
						new VkVertexInputBindingDescription
						{
							binding = 1,
							inputRate = VkVertexInputRate.Vertex,
							stride = sizeof(float) * 4
						}
					},
					AttributeDescriptions = new[]
					{
						new VkVertexInputAttributeDescription
						{
							format = VkFormat.R32g32b32Sfloat,
							binding = 0,
							location = 0,
							offset = 0
						},
						new VkVertexInputAttributeDescription
						{
							format = VkFormat.R32g32b32a32Sfloat,
							binding = 1,
							location = 1,
							offset = 0,
						}
					},
					PushConstantRange = new[]
					{
						new VkPushConstantRange
						{
							offset = 0,
							size = Matrix3X4.Size,
							stageFlags = VkShaderStageFlags.Vertex,
						},
						new VkPushConstantRange
						{
							offset = Matrix3X4.Size,
							size = sizeof(float) * 4,
							stageFlags = VkShaderStageFlags.Fragment,
						}
					},
					InputAssembly = s_inputAssembly,
				},
				CommandBuffer = (pipeline, pipelineLayout, commandBuffer, contextObj) =>
				{
					// Each element contributes a dictionary keyed by Type, and each value is one
					// mesh slot that may or may not be drawn this frame.
					foreach (Dictionary<Type, TexturedMeshElement> texturedMeshElement in texturedMeshOverlayElements.Select(x => x.TexturedMeshes))
					{
						// The pipeline is bound only for elements that have at least one mesh to
						// draw. If no element has one, the callback records no commands at all.
						if (texturedMeshElement.Any(x => x.Value.ToBeDrawn))
						{
							VulkanNative.vkCmdBindPipeline(commandBuffer, VkPipelineBindPoint.Graphics, pipeline);
						}
						// A lazy query evaluated by the loop below. Draw order follows the
						// dictionary's enumeration order.
						var meshesTypes = texturedMeshElement.Where(x => x.Value.ToBeDrawn).Select(x => x.Value.TriangleMesh);
						foreach (Colored2DMeshGPU mesh in meshesTypes)
						{
							RalsaRo.Geometry2D.Float3x3 rotation = RalsaRo.Geometry2D.Float3x3.CreateRotation(instance.Swapchain.PreRotation);
							var pushConstant = new Matrix3X4(mesh.Transform.Value * rotation);
							Vector4 color = UintToRgba(mesh.Color);
							((Colored2DMeshVk) mesh).Bind(commandBuffer, pipelineLayout);
							// Unlike the other passes, Texture.Source is read here without a cast
							// to VkTexture.
							instance.TextureManager.BindTexture(mesh.Texture.Source, commandBuffer, pipelineLayout);
							unsafe
							{
								VulkanNative.vkCmdPushConstants(commandBuffer, pipelineLayout, VkShaderStageFlags.Vertex, 0, Matrix3X4.Size, &pushConstant);
								VulkanNative.vkCmdPushConstants(commandBuffer, pipelineLayout, VkShaderStageFlags.Fragment, Matrix3X4.Size, sizeof(float) * 4, &color);
							}

							((Colored2DMeshVk) mesh).Draw(commandBuffer);
						}
					}
				},
				ColorAttachments = new List<RenderPassAttachment> { colorAttachment }.AsReadOnly(),
				DepthAttachment = depthAttachment,
				Dependencies = dependencies.AsReadOnly(),
			};
		}

		/// <summary>
		/// Reads the uint as ARGB (alpha in bits 24–31, red 16–23, green 8–15, blue 0–7) and
		/// returns (r, g, b, a) scaled to 0..1. For example, 0x80FF0000 gives (1, 0, 0, 128/255 ≈
		/// 0.502).
		/// </summary>
		private static Vector4 UintToRgba(uint color) => new Vector4(
			((color >> 16) & 0xFF) / 255.0f,
			((color >> 8) & 0xFF) / 255.0f,
			(color & 0xFF) / 255.0f,
			((color >> 24) & 0xFF) / 255.0f
		);
	}

	/// <summary>
	/// Line vertex push constants: the transform occupies bytes 0–47, followed by two floats. Size
	/// passes the marshalled size and 16 to GetCorrectedAlignedOffset, and that value is also the
	/// fragment range's offset, so both stay in step.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	internal struct LinePushConstantVert
	{
		[FieldOffset(0)] public Matrix3X4 Transform;
		[FieldOffset(48)] public float VertexCount;
		[FieldOffset(52)] public float Thickness;
		internal static uint Size => DVkHelpers.GetCorrectedAlignedOffset(Marshal.SizeOf<LinePushConstantVert>(), 16);
	}

	/// <summary>
	/// Text sign vertex push constants: the transform at 0 and the clip size at byte 48. Size is
	/// the aligned value that also places TextSignPushConstantFrag.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	internal struct TextSignPushConstantVert
	{
		[FieldOffset(0)] public Matrix3X4 Transform;
		[FieldOffset(48)] public Vector2 ClipSize;
		internal static uint Size => DVkHelpers.GetCorrectedAlignedOffset(Marshal.SizeOf<TextSignPushConstantVert>(), 16);
	}

	/// <summary>
	/// Fragment constants placed after the vertex block: Color at 0, BorderColor at 16 and texSize
	/// at 32, so Marshal.SizeOf gives 40. Size uses this raw size because no further range follows
	/// it.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	internal struct TextSignPushConstantFrag
	{
		[FieldOffset(0)] public Vector4 Color;
		[FieldOffset(16)] public Vector4 BorderColor;
		[FieldOffset(32)] public Vector2 texSize;
		internal static uint Size => (uint) Marshal.SizeOf<TextSignPushConstantFrag>();
	}

	/// <summary>
	/// A 64-byte Matrix4x4 followed by two Vector4s at bytes 64 and 80, giving 96 bytes before
	/// alignment.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	internal struct QuadVertPushConstant
	{
		[FieldOffset(0)] internal Matrix4x4 MVP;

		[FieldOffset(sizeof(float) * 16)] internal Vector4 Positions;

		[FieldOffset(sizeof(float) * 20)] internal Vector4 UvCoords;
		internal static uint Size => DVkHelpers.GetCorrectedAlignedOffset(Marshal.SizeOf<QuadVertPushConstant>(), 16);
	}
}
