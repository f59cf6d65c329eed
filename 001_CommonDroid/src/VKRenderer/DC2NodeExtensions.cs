/*
 * Uploads mesh and table data to Vulkan buffers and wraps it in drawable mesh objects. The
 * extension methods choose a GPU mesh class by the mesh's runtime type and skip meshes whose data
 * is empty. They create the GPU object only while GPUBuffers or GPUTables is still null, so
 * repeated calls reuse the earlier upload. Each Mesh subclass fills AllocatedBuffers through
 * SetupBuffer in a fixed order, and its Draw binds them by that position. Each subclass pairs this
 * with static binding and attribute descriptions for its pipeline. Textured meshes also register
 * textures, which the list overload packs into one atlas that replaces the previous one.
 */
using BimServer.Rendering.DC2;
using Common.Droid.VKRenderer.DVkCore;
using System.Numerics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Vulkan;

namespace Common.Droid.VKRenderer
{
	public static class DC2NodeExtensions
	{
		/// <summary>
		/// Dispatches on the runtime type. A type missing from the switch is left without GPU
		/// buffers, as is a mesh that IsSizeNonZero rejects.
		/// </summary>
		internal static void LoadGPUMesh(this MeshBase mesh, DVkInstance instance)
		{
			//Don't upload empty meshes
			if (!mesh.IsSizeNonZero()) return;
			switch (mesh)
			{
				case LineMesh lm:
					lm.LoadGPUMesh(instance);
					break;
				case FaceMesh fm:
					fm.LoadGPUMesh(instance);
					break;
				case InstancedGlyphMesh igm:
					igm.LoadGPUMesh(instance);
					break;
				case TextureMesh tm:
					tm.LoadGPUMesh(instance);
					break;
			}
		}

		/// <summary>
		/// The null check makes a second call a no-op. Called directly, these typed overloads skip
		/// the empty-size check done by the MeshBase overload.
		/// </summary>
		internal static void LoadGPUMesh(this LineMesh mesh, DVkInstance instance)
		{
			if (mesh.GPUBuffers == null)
			{
				mesh.GPUBuffers = new NonIndexedMesh(mesh.PositionsAndTableIndices, instance);
			}
		}

		internal static void LoadGPUMesh(this FaceMesh mesh, DVkInstance instance)
		{
			if (mesh.GPUBuffers == null)
			{
				// The indices feed a 32-bit vertex buffer, while the packed positions go to a
				// storage buffer that the vertex stage reads.
				mesh.GPUBuffers = new IndexedMeshWithVertexBufferTableExpanded(mesh.PositionsAndTableIndices, mesh.Indices, mesh.QuadVertexCount, instance);
			}
		}

		internal static void LoadGPUMesh(this InstancedGlyphMesh mesh, DVkInstance instance)
		{
			if (mesh.GPUBuffers == null)
			{
				mesh.GPUBuffers = new IndexedInstancedMesh(instance, mesh, mesh.Instances);
			}
		}

		internal static void LoadGPUMesh(this TextureMesh mesh, DVkInstance instance)
		{
			if (mesh.GPUBuffers == null)
			{
				mesh.GPUBuffers = new TexturedMesh(instance, mesh.Positions, mesh.Indices, mesh.TexCoords, mesh.TextureStream);
			}
		}

		/// <summary>
		/// Every non-empty mesh gets a TexturedMesh and texture, reusing GPUBuffers when it is
		/// already set; the atlas is built from all of them.
		/// </summary>
		public static void LoadGPUMesh(this List<TextureMesh> meshes, DVkInstance instance)
		{
			var textures = new List<VkTexture>(meshes.Count);

			//Don't upload empty meshes
			foreach (var mesh in meshes)
			{
				if (!mesh.IsSizeNonZero())
					continue;

				// An existing TexturedMesh is reused, so its texture is not registered again; a
				// new one registers a fresh texture.
				var gpuMesh = mesh.GPUBuffers as TexturedMesh ?? new TexturedMesh(instance, mesh.Positions, mesh.Indices, mesh.TexCoords, mesh.TextureStream);
				textures.Add(gpuMesh.Texture);

				// The first upload is kept on the mesh and reused on later calls.
				if (mesh.GPUBuffers == null)
				{
					mesh.GPUBuffers = gpuMesh;
				}
			}

			// With no non-empty mesh the method returns before touching the atlas, so any atlas
			// registered earlier under the DC2 identifier stays in place.
			if (!textures.Any()) return;

			// Sorts the tallest first because the comparison runs tex2 against tex1: heights 64,
			// 256, 128 become 256, 128, 64.
			textures.Sort((tex1, tex2) => tex2.Height.CompareTo(tex1.Height));
			// The old atlas is deregistered before the new one is registered under the same
			// identifier, so each call replaces it rather than adding a second.
			instance.TextureManager.DeregisterTexture(AtlasIdentifier.DC2);
			var atlas = new TextureAtlas(AtlasIdentifier.DC2);
			atlas.AddTextures(instance, instance.TextureManager.CreateTextureSampler(), textures);
			instance.TextureManager.RegisterTexture(atlas, VkDescriptorType.CombinedImageSampler, VkShaderStageFlags.FragmentBit);
		}

		/// <summary>
		/// Mesh groups get colour and depth tables only, created once and only when both are
		/// non-empty.
		/// </summary>
		internal static void LoadGPUTables(this MeshGroup mesh, DVkInstance instance)
		{
			if (mesh.IsSizeNonZero() && mesh.GPUTables == null)
			{
				mesh.GPUTables = new GPUTables(instance, mesh.Depths, mesh.Colors);
			}
		}

		/// <summary>
		/// Text groups also pass scaled rotations, which GPUTables places at binding 2.
		/// </summary>
		internal static void LoadGPUTables(this TextGroup mesh, DVkInstance instance)
		{
			if (mesh.IsSizeNonZero() && mesh.GPUTables == null)
			{
				mesh.GPUTables = new GPUTables(instance, mesh.Depths, mesh.Colors, mesh.ScaledRotations);
			}
		}

		/// <summary>
		/// Face, glyph and texture meshes need both vertex and index data. Any other type counts as
		/// empty and is never uploaded.
		/// </summary>
		internal static bool IsSizeNonZero(this MeshBase mesh)
		{
			switch (mesh)
			{
				case LineMesh lm: return lm.PositionsAndTableIndices.Size > 0;
				case FaceMesh fm: return fm.PositionsAndTableIndices.Size > 0 && fm.Indices.Size > 0;
				case InstancedGlyphMesh igm: return igm.GlyphMesh.Positions.Size > 0 && igm.GlyphMesh.Indices.Size > 0;
				case TextureMesh tm: return tm.Positions.Size > 0 && tm.Indices.Size > 0;
				default: return false;
			}
		}

		internal static bool IsSizeNonZero(this MeshGroup meshGroup) => meshGroup.Colors.Size > 0 && meshGroup.Depths.Size > 0;

		internal static bool IsSizeNonZero(this TextGroup textGroup) =>
			textGroup.Colors.Size > 0 && textGroup.Depths.Size > 0 && textGroup.ScaledRotations.Size > 0;
	}

	internal class NonIndexedMesh : Mesh
	{
		/// <summary>
		/// Static and shared by every NonIndexedMesh, so the stride set by the constructor is that
		/// of the most recently built mesh.
		/// </summary>
		internal static VkVertexInputBindingDescription[] VertexBindingDescription =
		{
			new VkVertexInputBindingDescription
			{
				binding = 0,
				inputRate = VkVertexInputRate.Vertex
			}
		};

		internal static VkVertexInputAttributeDescription[] AttributeDescriptions = {
			//Position
			new VkVertexInputAttributeDescription
			{
				// Each vertex is two 32-bit unsigned values taken from the packed positions and
				// table indices.
				format = VkFormat.R32g32Uint,
				binding = 0,
				location = 0,
				offset = 0
			}
		};

		internal NonIndexedMesh(StreamedDataSet positionsAndTableIndices, DVkInstance instance) : base(instance)
		{
			VertexBindingDescription[0].stride = (uint)positionsAndTableIndices.Stride;
			// Holds the element count, which Draw passes as the vertex count for a single
			// instance.
			InstanceCount = positionsAndTableIndices.Count;
			SetupBuffer(positionsAndTableIndices.GetData(), VkBufferUsageFlags.VertexBuffer);
		}

		internal override unsafe void Draw(VkCommandBuffer cmdBuffer)
		{
			ulong offset = 0;
			VkBuffer buffer = AllocatedBuffers[0].Buffer;
			Vulkan.VulkanNative.vkCmdBindVertexBuffers(cmdBuffer, 0, 1, ref buffer, ref offset);
			Vulkan.VulkanNative.vkCmdDraw(cmdBuffer, (uint)InstanceCount, 1, 0, 0);
		}
	}

	internal class IndexedMeshWithVertexBufferTableExpanded : Mesh
	{
		internal readonly uint QuadVertexCount;
		internal DescriptorInfo TableDescriptorInfo;
		internal StorageBufferWrapper PositionsTable;

		internal static VkVertexInputBindingDescription[] VertexBindingDescription =
		{
			new VkVertexInputBindingDescription
			{
				// Each vertex is one 32-bit index, matching the widened buffer built in the
				// constructor.
				binding = 0,
				inputRate = VkVertexInputRate.Vertex,
				stride = sizeof(uint)
			}
		};

		internal static VkVertexInputAttributeDescription[] AttributeDescriptions =
		{
			//index
			new VkVertexInputAttributeDescription
			{
				format = VkFormat.R32Uint,
				binding = 0,
				location = 0,
				offset = 0
			}
		};

		internal IndexedMeshWithVertexBufferTableExpanded(StreamedDataSet positionsAndTableIndices, StreamedDataSet indices, uint quadVertexCount, DVkInstance instance) : base(instance)
		{
			QuadVertexCount = quadVertexCount;
			// Each index becomes one vertex, so Draw issues indices.Count vertices without an
			// index buffer.
			InstanceCount = indices.Count;
			TableDescriptorInfo =
				DVkHelpers.CreateDescriptorInfo(instance.Device, VkDescriptorType.StorageBuffer, 1, 1, VkShaderStageFlags.VertexBit);
			// force32Bit widens each index to four bytes so that it matches the sizeof(uint)
			// stride above.
			SetupBuffer(indices.GetData(force32Bit: true), VkBufferUsageFlags.VertexBuffer);
			// VkFormat.Undefined makes StorageBufferWrapper write a plain storage buffer
			// descriptor at binding 0, with no buffer view.
			PositionsTable = new StorageBufferWrapper(instance, positionsAndTableIndices.GetData(), VkBufferUsageFlags.StorageBuffer, 
				TableDescriptorInfo, 0, VkFormat.Undefined);
		}

		internal static VkDescriptorSetLayout CreateDescriptorSetLayoutForTexture(DVkInstance instance)
		{
			return DVkHelpers.CreateDescriptorSetLayout(instance.Device, VkDescriptorType.StorageBuffer, 1, VkShaderStageFlags.VertexBit);
		}

		internal static VkDescriptorSetLayoutBinding[] CreateDescriptorSetLayoutBindings()
		{
			return new[]
			{
				new VkDescriptorSetLayoutBinding
				{
					binding = 0,
					descriptorType = VkDescriptorType.StorageBuffer,
					descriptorCount = 1,
					stageFlags = VkShaderStageFlags.VertexBit
				}
			};
		}

		internal override unsafe void Draw(VkCommandBuffer cmdBuffer)
		{
			ulong offset = 0;
			VkBuffer buffer = AllocatedBuffers[0].Buffer;
			Vulkan.VulkanNative.vkCmdBindVertexBuffers(cmdBuffer, 0, 1, ref buffer, ref offset);
			Vulkan.VulkanNative.vkCmdDraw(cmdBuffer, (uint)InstanceCount, 1, 0, 0);
		}

		public override void Dispose()
		{
			if (IsDisposed || VulkanInstance == null)
				return;

			// Waits so that no submitted command still uses the table buffer or descriptor when
			// they are destroyed; base.Dispose then frees the vertex buffer.
			VulkanInstance.Device.WaitForQueuesToIdle();
			PositionsTable?.Dispose(VulkanInstance.Device);
			TableDescriptorInfo.Dispose(VulkanInstance.Device);
			base.Dispose();
		}
	}

	internal class IndexedInstancedMesh : Mesh
	{
		internal IndexedInstancedMesh(DVkInstance instance, InstancedGlyphMesh instancedGlyphMesh, StreamedDataSet meshInstances) : base(instance)
		{
			VulkanInstance = instance;
			InstanceCount = meshInstances.Count;
			IndexCount = (uint)instancedGlyphMesh.GlyphMesh.Indices.Count;
			// Binding 0 advances per glyph vertex and binding 1 per instance. Both strides go into
			// the shared static array.
			VertexBindingDescription[0].stride = (uint)instancedGlyphMesh.GlyphMesh.Positions.Stride;
			VertexBindingDescription[1].stride = (uint)meshInstances.Stride;

			// The order matters: Draw binds buffers 0 and 1 as vertex buffers and buffer 2 as a
			// 16-bit index buffer.
			SetupBuffer(instancedGlyphMesh.GlyphMesh.Positions.GetData(), VkBufferUsageFlags.VertexBuffer);
			SetupBuffer(meshInstances.GetData(), VkBufferUsageFlags.VertexBuffer);
			SetupBuffer(instancedGlyphMesh.GlyphMesh.Indices.GetData(), VkBufferUsageFlags.IndexBuffer);
		}

		internal static VkVertexInputBindingDescription[] VertexBindingDescription =
		{
			new VkVertexInputBindingDescription //Vertices
			{
				binding = 0,
				inputRate = VkVertexInputRate.Vertex
			},
			new VkVertexInputBindingDescription //Instance data
			{
				binding = 1,
				inputRate = VkVertexInputRate.Instance
			}
		};

		internal static VkVertexInputAttributeDescription[] AttributeDescriptions =
		{
			//Position
			new VkVertexInputAttributeDescription
			{
				// Glyph positions are two 16-bit normalized values, read as floats from 0 to 1.
				format = VkFormat.R16g16Unorm,
				binding = 0,
				location = 0,
				offset = 0
			},
			//Foreground color
			new VkVertexInputAttributeDescription
			{
				format = VkFormat.R32g32Uint,
				binding = 1,
				location = 1,
				offset = 0
			}
		};

		internal override unsafe void Draw(VkCommandBuffer cmdBuffer)
		{
			ulong[] offset = new ulong[2];
			VkBuffer[] buffers = {
				AllocatedBuffers[0],
				AllocatedBuffers[1],
			};
			// The arrays are pinned so their addresses stay valid while vkCmdBindVertexBuffers
			// reads both handles and offsets.
			fixed (ulong* bufferOffset = &offset[0])
			fixed (VkBuffer* buffersHandle = &buffers[0])
			{
				Vulkan.VulkanNative.vkCmdBindVertexBuffers(cmdBuffer, 0, 2, buffersHandle, bufferOffset);
				Vulkan.VulkanNative.vkCmdBindIndexBuffer(cmdBuffer, AllocatedBuffers[2], 0, VkIndexType.Uint16);
				// Draws the full index list once per instance: 6 indices with 10 instances draw
				// ten copies of the glyph.
				Vulkan.VulkanNative.vkCmdDrawIndexed(cmdBuffer, IndexCount, (uint)InstanceCount, 0, 0, 0);
			}
		}
	}

	internal class TexturedMesh : Mesh
	{
		public readonly VkTexture Texture;
		/// <summary>
		/// A counter shared by all instances that makes each registered texture name distinct.
		/// </summary>
		private static int s_num = 0;

		public TexturedMesh(DVkInstance instance, StreamedDataSet positions, StreamedDataSet indices, StreamedDataSet texCoords, Stream textureStream) : base(instance)
		{
			VulkanInstance = instance;
			IndexCount = (uint)indices.Count;
			VertexBindingDescription[0].stride = (uint)positions.Stride;
			VertexBindingDescription[1].stride = (uint)texCoords.Stride;

			SetupBuffer(positions.GetData(), VkBufferUsageFlags.VertexBuffer);
			SetupBuffer(texCoords.GetData(), VkBufferUsageFlags.VertexBuffer);
			SetupBuffer(indices.GetData(), VkBufferUsageFlags.IndexBuffer);
			// Each TexturedMesh registers its own texture; the list overload of LoadGPUMesh later
			// gathers these into the DC2 atlas.
			Texture = instance.TextureManager.RegisterTexture($"Some name {s_num++}", textureStream, VkDescriptorType.CombinedImageSampler, VkShaderStageFlags.FragmentBit);
		}

		internal static VkVertexInputBindingDescription[] VertexBindingDescription =
		{
			new VkVertexInputBindingDescription //Vertices
			{
				binding = 0,
				inputRate = VkVertexInputRate.Vertex
			},
			new VkVertexInputBindingDescription //Texture coordinates
			{
				binding = 1,
				inputRate = VkVertexInputRate.Vertex
			}
		};

		internal static VkVertexInputAttributeDescription[] AttributeDescriptions =
		{
			//Position
			new VkVertexInputAttributeDescription
			{
				// Positions are three 32-bit floats and texture coordinates are two, each in its
				// own binding.
				format = VkFormat.R32g32b32Sfloat,
				binding = 0,
				location = 0,
				offset = 0
			},
			//Texture coordinates
			new VkVertexInputAttributeDescription
			{
				format = VkFormat.R32g32Sfloat,
				binding = 1,
				location = 1,
				offset = 0
			}
		};

		internal static VkDescriptorSetLayout CreateDescriptorSetLayoutForTexture(DVkInstance instance)
		{
			return DVkHelpers.CreateDescriptorSetLayout(instance.Device, VkDescriptorType.CombinedImageSampler, 1, VkShaderStageFlags.FragmentBit);
		}

		internal static VkDescriptorSetLayoutBinding[] CreateDescriptorSetLayoutBindings()
		{
			return new[]
			{
				new VkDescriptorSetLayoutBinding
				{
					binding = 0,
					descriptorType = VkDescriptorType.CombinedImageSampler,
					descriptorCount = 1,
					stageFlags = VkShaderStageFlags.FragmentBit
				}
			};
		}

		internal override unsafe void Draw(VkCommandBuffer cmdBuffer)
		{
			ulong[] offset = new ulong[2];
			VkBuffer[] buffers = {
				AllocatedBuffers[0],
				AllocatedBuffers[1],
			};
			fixed (ulong* bufferOffset = &offset[0])
			fixed (VkBuffer* buffersHandle = &buffers[0])
			{
				Vulkan.VulkanNative.vkCmdBindVertexBuffers(cmdBuffer, 0, 2, buffersHandle, bufferOffset);
				Vulkan.VulkanNative.vkCmdBindIndexBuffer(cmdBuffer, AllocatedBuffers[2], 0, VkIndexType.Uint16);
				// Same binding layout as IndexedInstancedMesh, but drawn as a single instance.
				Vulkan.VulkanNative.vkCmdDrawIndexed(cmdBuffer, IndexCount, 1, 0, 0, 0);
			}
		}

		public override void Dispose()
		{
			if (IsDisposed || VulkanInstance == null)
				return;

			// Waits for idle before the texture is released; base.Dispose then frees the three
			// buffers.
			VulkanInstance.Device.WaitForQueuesToIdle();
			Texture?.Dispose();
			base.Dispose();
		}
	}
}
