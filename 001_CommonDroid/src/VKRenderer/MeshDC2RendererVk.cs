/*
 * Records the drawing of DC2 nodes into a Vulkan command buffer using four DVkProgram instances,
 * one per mesh type. Render walks each mesh group's line, face and texture meshes, then each text
 * group's glyph meshes. It binds the matching program once per batch and sends every draw through
 * DrawMesh, which fills the push constant with an orthographic projection built from the mesh
 * offset and ViewPort. UpdateViewPort sets the ViewPort that later Render calls use, and
 * RecreatePipeline rebuilds all four pipelines.
 */
using System;
using System.Linq;
using System.Numerics;
using Vulkan;
using Common.Droid.VKRenderer.DVkCore;
using BimServer.Rendering.DC2;
using Matrix4x4 = System.Numerics.Matrix4x4;
using static Vulkan.VulkanNative;
using AABS = RalsaRo.Geometry2D.AABS;
using Double4x4 = RalsaRo.Geometry3D.Double4x4;

namespace Common.Droid.VKRenderer
{
    public class MeshDC2RendererVk: DVkRenderer
    {
	    private readonly DVkProgram _lineProgram;
	    private readonly DVkProgram _faceProgram;
	    private readonly DVkProgram _glyphProgram;

	    private readonly DVkProgram _textureProgram;

	    public MeshDC2RendererVk(DVkInstance instance, bool enableDepthTesting): base(instance)
		{
			_lineProgram = new DVkProgram(VulkanInstance, DC2MeshType.Lines, "Dc2LineShader");
			_faceProgram = new DVkProgram(VulkanInstance, DC2MeshType.Faces, "Dc2FaceShader");
			_glyphProgram = new DVkProgram(VulkanInstance, DC2MeshType.Glyphs, "Dc2GlyphShader");
			_textureProgram = new DVkProgram(VulkanInstance, DC2MeshType.Textures, "Dc2TextureShader");
	    }
	    /// <summary>
	    /// Each program disposes its old pipeline and builds a new one in place.
	    /// </summary>
	    public override void RecreatePipeline()
	    {
		    _lineProgram?.SetupPipeline();
		    _faceProgram?.SetupPipeline();
		    _glyphProgram?.SetupPipeline();
		    _textureProgram?.SetupPipeline();
	    }


	    /// <summary>
	    /// Maps the viewport box, shifted by offset's translation (M41, M42), into clip space. Both
	    /// axes scale by the box width, with Y also multiplied by the window aspect ratio, so box
	    /// height is ignored. Example: box x 0..10, y 0..5, zero offset, 200x100 target gives ratio
	    /// 2; x maps 0→-1 and 10→1, and y maps 0→-1 and 5→1.
	    /// </summary>
	    public static Matrix4x4 CreateOrthographicProjection(Double4x4 offset, AABS aabs, uint width, uint height)
	    {
		    double aabsWidth = aabs.Size.X;
		    double offsetMinX = aabs.Min.X - offset.M41;
		    double offsetMaxX = aabs.Max.X - offset.M41;
		    double offsetMinY = aabs.Min.Y - offset.M42;
		    double offsetMaxY = aabs.Max.Y - offset.M42;

		    double ratio = (double)width / height;

		    Matrix4x4 scale = Matrix4x4.CreateScale((float)(2.0 / aabsWidth), (float)(2.0 / aabsWidth * ratio), 1);
		    Matrix4x4 translation = Matrix4x4.CreateTranslation(
			    (float)(-(offsetMaxX + offsetMinX) / aabsWidth),
			    (float)(-(offsetMaxY + offsetMinY) / aabsWidth * ratio), 0);

		    // In System.Numerics row-vector order the scale is applied first, then the
		    // translation.
		    return scale * translation; 
	    }
	    
	    public unsafe void Render(DC2Node node, VkCommandBuffer commandBuffer)
		{
			// A single push value is reused for the whole node, so TargetDimensions and
			// QuadVertexCount set for face meshes carry over into later line and glyph draws.
			var dc2Push = new DC2PushConstant();
			dc2Push.HasTransparency = node.UsesAlpha ? 1 : 0;

			foreach (var meshGroup in node.MeshGroups)
			{
				// Groups without GPUTables skip lines and faces, since Use binds set 0 from that
				// table.
				if (meshGroup.LineMeshes.Any() && meshGroup.GPUTables != null)
				{
					_lineProgram.Use(commandBuffer, meshGroup.GPUTables);			
					foreach (var mesh in meshGroup.LineMeshes)
						DrawMesh(VulkanInstance, _lineProgram.Pipeline, commandBuffer, mesh,dc2Push, ViewPort);
				}
				if (meshGroup.FaceMeshes.Any() && meshGroup.GPUTables != null)
				{
					_faceProgram.Use(commandBuffer, meshGroup.GPUTables);
					dc2Push.TargetDimensions = new Vector2(Width, Height);
						
					foreach (var mesh in meshGroup.FaceMeshes)
					{
						dc2Push.QuadVertexCount = mesh.QuadVertexCount;
						// Each face mesh binds its own table as set 1, on top of the group's set 0
						// bound by Use.
						vkCmdBindDescriptorSets(commandBuffer, VkPipelineBindPoint.Graphics, _faceProgram.Pipeline.PipelineLayout, 1, 1,
							ref ((IndexedMeshWithVertexBufferTableExpanded) mesh.GPUBuffers).TableDescriptorInfo.Sets[0], 0, null);
						DrawMesh(VulkanInstance, _faceProgram.Pipeline, commandBuffer, mesh,dc2Push, ViewPort);
					}
				}

				// No GPUTables check is made here because Use is called with bindColors false, and
				// set 0 comes from the DC2 atlas.
				if (meshGroup.TextureMeshes.Any())
				{
					_textureProgram.Use(commandBuffer, meshGroup.GPUTables, false);
					VulkanInstance.TextureManager.BindTexture(AtlasIdentifier.DC2, commandBuffer, _textureProgram.Pipeline.PipelineLayout);
					var atlasTex = VulkanInstance.TextureManager.GetTexture(AtlasIdentifier.DC2);
					foreach (var mesh in meshGroup.TextureMeshes)
					{
						var texture = ((TexturedMesh) mesh.GPUBuffers).Texture;
						// TargetDimensions gives the texture's size as a fraction of the atlas;
						// e.g. a 64x32 texture in a 512x256 atlas gives (0.125, 0.125).
						DrawMesh(VulkanInstance, _textureProgram.Pipeline, commandBuffer, mesh, new DC2PushConstant
						{
							TargetDimensions = new Vector2((float)texture.Width / atlasTex.Width, (float)texture.Height / atlasTex.Height),
							Offset = new Vector2(texture.OffsetIntoAtlas.X / atlasTex.Width, texture.OffsetIntoAtlas.Y / atlasTex.Height),
							HasTransparency = node.UsesAlpha ? 1 : 0
						}, ViewPort);
					}
				}
			
			}
			

			foreach (var textGroup in node.TextGroups)
			{
				if (textGroup.GPUTables == null) continue;
				_glyphProgram.Use(commandBuffer, textGroup.GPUTables);			
				foreach (var glyphInstanceMesh in textGroup.InstanceMeshes)
				{
					// The glyph scale is updated per instance mesh before each draw.
					dc2Push.GlyphScale = glyphInstanceMesh.GlyphMesh.Scale;
					DrawMesh(VulkanInstance, _glyphProgram.Pipeline, commandBuffer, glyphInstanceMesh,dc2Push, ViewPort);
				}
			}
		}


	    /// <summary>
	    /// The projection is followed by a Z rotation by the swapchain's PreRotation. The whole
	    /// struct is pushed to the vertex stage at offset 0, matching the range DVkProgram
	    /// declares. Callers pass DVkPipeline objects, which convert to the layout parameter.
	    /// </summary>
	    public static unsafe void DrawMesh(DVkInstance dVkInstance, VkPipelineLayout dVkPipeline, VkCommandBuffer commandBuffer, MeshBase mesh, DC2PushConstant push, AABS viewPort)
	    {
		    push.Projection = CreateOrthographicProjection(mesh.OffsetTransform, viewPort, dVkInstance.Width, dVkInstance.Height) * Matrix4x4.CreateRotationZ(dVkInstance.Swapchain.PreRotation);
		    push.Scale = mesh.Scale;
		    vkCmdPushConstants(commandBuffer, dVkPipeline, VkShaderStageFlags.Vertex, 0, DC2PushConstant.Size, &push);
		    ((Mesh) mesh.GPUBuffers).Draw(commandBuffer);
	    }
	    /// <summary>
	    /// Shrinks the box about its centre by 0.5 raised to the fractional part of zoomLevel. Zoom
	    /// 3.0 gives a factor of 1, 3.5 about 0.707, and just under 4 nearly 0.5. A null box leaves
	    /// ViewPort unchanged.
	    /// </summary>
	    public void UpdateViewPort(AABS mapSpaceBBox, double zoomLevel)
	    {
		    if (mapSpaceBBox is null) return;
		    var scalingFactor = Math.Pow(0.5, zoomLevel - Math.Floor(zoomLevel));

		    var center = mapSpaceBBox.Center;
		    ViewPort = new AABS((mapSpaceBBox.Min - center) * scalingFactor + center, (mapSpaceBBox.Max - center) * scalingFactor + center);
	    }
	    public override void Dispose()
	    {
		    _lineProgram?.Dispose();
		    _faceProgram?.Dispose();
		    _glyphProgram?.Dispose();
		    _textureProgram?.Dispose();
	    }
    }
}
