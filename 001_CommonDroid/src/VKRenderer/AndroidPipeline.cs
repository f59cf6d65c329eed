/*
 * Models a render graph of Vulkan passes and computes hash keys for them. RenderPass keeps two-way
 * links with its image resources: a pass that writes an image is added to that image's
 * WrittenInPasses, and a pass that reads one is added to its ReadInPasses. CompareTo walks those
 * links depth-first to order passes so that a producer sorts before its consumers. Attachments,
 * transitions, dependencies and whole render passes each fold their fields into a fresh Hasher,
 * building composite keys from their children's keys.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Common.DependencyServices;
using Common.Extensions;
using Common.Utilities;

namespace Common.Droid.VKRenderer
{
	public class RenderPassAttachment
	{
		public RenderPassImageResource ImageResource;

		/// <summary>
		/// Hashes only the eight color-blend fields. The two index parameters are not used here, so
		/// the result is the same for every swapchain image and frame in flight.
		/// </summary>
		public ulong GetBlendStateHash(uint swapchainImageIndex = 0, uint frameInFlightIndex = 0)
		{
			Hasher hasher = new Common.Utilities.Hasher();
			hasher.Hash((uint)ColorBlendAttachmentState.blendEnable);
			hasher.Hash((uint)ColorBlendAttachmentState.alphaBlendOp);
			hasher.Hash((uint)ColorBlendAttachmentState.colorBlendOp);
			hasher.Hash((uint)ColorBlendAttachmentState.colorWriteMask);
			hasher.Hash((uint)ColorBlendAttachmentState.dstAlphaBlendFactor);
			hasher.Hash((uint)ColorBlendAttachmentState.dstColorBlendFactor);
			hasher.Hash((uint)ColorBlendAttachmentState.srcAlphaBlendFactor);
			hasher.Hash((uint)ColorBlendAttachmentState.srcColorBlendFactor);

			return hasher.Value;
		}

		/// <summary>
		/// The index parameters reach only the image resource's hash, so attachments with equal
		/// blend, layout and transition settings can still differ per swapchain image or frame.
		/// </summary>
		public ulong GetHash(uint swapchainImageIndex = 0, uint frameInFlightIndex = 0)
		{
			Hasher hasher = new Common.Utilities.Hasher();
			hasher.Hash(GetBlendStateHash());
			hasher.Hash((uint)AttachmentRefLayout);
			hasher.Hash(TransitionInfo.GetHash());
			hasher.Hash(ImageResource.GetHash(swapchainImageIndex, frameInFlightIndex));
			return hasher.Value;
		}

		/// <summary>
		/// By default all four channels are written and blending is off, so the output replaces the
		/// target's contents.
		/// </summary>
		public Vulkan.VkPipelineColorBlendAttachmentState ColorBlendAttachmentState = new Vulkan.VkPipelineColorBlendAttachmentState()
		{
			colorWriteMask = Vulkan.VkColorComponentFlags.R | Vulkan.VkColorComponentFlags.G | Vulkan.VkColorComponentFlags.B | Vulkan.VkColorComponentFlags.A,
			blendEnable = false
		};

		public Vulkan.VkImageLayout AttachmentRefLayout = Vulkan.VkImageLayout.ColorAttachmentOptimal;

		public ImageTransitionInfo TransitionInfo = new ImageTransitionInfo();
	}

	public class RenderPassImageDependency
	{
		public RenderPassImageResource ImageResource;

		/// <summary>
		/// The source stage defaults to TopOfPipe and both access masks start at zero. From()
		/// overrides only the destination side.
		/// </summary>
		public Vulkan.VkPipelineStageFlags SourceStageMask = Vulkan.VkPipelineStageFlags.TopOfPipe;

		public Vulkan.VkPipelineStageFlags DestinationStageMask = Vulkan.VkPipelineStageFlags.BottomOfPipe;

		public Vulkan.VkAccessFlags SourceAccessMask;

		public Vulkan.VkAccessFlags DestinationAccessMask;

		public Vulkan.VkDependencyFlags DependencyFlags;

		/// <summary>
		/// Picks the destination side from the image's physical format. A depth format gives
		/// EarlyFragmentTests with depth-stencil read and write. Any other format gives
		/// ColorAttachmentOutput with color read and write.
		/// </summary>
		public static RenderPassImageDependency From(RenderPassImageResource imageResource)
        {
			return new RenderPassImageDependency()
			{
				ImageResource = imageResource,
				DestinationStageMask = ImageManager.DepthFormats.Contains(imageResource.PhysicalImageResource.Format) ? Vulkan.VkPipelineStageFlags.EarlyFragmentTests : Vulkan.VkPipelineStageFlags.ColorAttachmentOutput,
				DestinationAccessMask = ImageManager.DepthFormats.Contains(imageResource.PhysicalImageResource.Format) ? Vulkan.VkAccessFlags.DepthStencilAttachmentRead | Vulkan.VkAccessFlags.DepthStencilAttachmentWrite : Vulkan.VkAccessFlags.ColorAttachmentRead | Vulkan.VkAccessFlags.ColorAttachmentWrite
			};
		}

		/// <summary>
		/// DependencyFlags is not folded in, so two dependencies that differ only in their flags
		/// hash the same.
		/// </summary>
		public ulong GetHash()
        {
			Hasher hasher = new Hasher();
			hasher.Hash(ImageResource.GetHash());
			hasher.Hash((uint)SourceStageMask);
			hasher.Hash((uint)DestinationStageMask);
			hasher.Hash((uint)SourceAccessMask);
			hasher.Hash((uint)DestinationAccessMask);
			return hasher.Value;
		}
    }

	public class ImageTransitionInfo
	{
		/// <summary>
		/// LoadOp defaults to Clear, while StoreOp keeps the enum's default value. Both layouts
		/// start as ColorAttachmentOptimal, so a depth attachment needs them set explicitly.
		/// </summary>
		public Vulkan.VkAttachmentLoadOp LoadOp = Vulkan.VkAttachmentLoadOp.Clear;

		public Vulkan.VkAttachmentStoreOp StoreOp;

		public Vulkan.VkAttachmentLoadOp StencilLoadOp = Vulkan.VkAttachmentLoadOp.DontCare;

		public Vulkan.VkAttachmentStoreOp StencilStoreOp = Vulkan.VkAttachmentStoreOp.DontCare;

		public Vulkan.VkImageLayout InitialLayout = Vulkan.VkImageLayout.ColorAttachmentOptimal;

		public Vulkan.VkImageLayout FinalLayout = Vulkan.VkImageLayout.ColorAttachmentOptimal;

		public ulong GetHash()
		{
			Hasher hasher = new Common.Utilities.Hasher();
			hasher.Hash((uint)LoadOp);
			hasher.Hash((uint)StoreOp);
			hasher.Hash((uint)StencilLoadOp);
			hasher.Hash((uint)StencilStoreOp);
			hasher.Hash((uint)InitialLayout);
			hasher.Hash((uint)FinalLayout);
			return hasher.Value;
		}
	}

	public class DVkRenderPassBase
    {
		public List<RenderPass> Subpasses;
		public List<DVkAttachment> OrderedAttachments;

		/// <summary>
		/// Uses index 0 for both the swapchain image and the frame in flight.
		/// </summary>
		public ulong GetHash()
        {
			return GetHash(0, 0);
        }

		/// <summary>
		/// Each subpass and then each ordered attachment is fed in list order. Both lists must be
		/// non-null.
		/// </summary>
		public ulong GetHash(uint swapchainImageIndex, uint frameInFlightIndex)
        {
			Hasher hasher = new Common.Utilities.Hasher();
			Subpasses.ForEach(subpass => hasher.Hash(subpass.GetHash(swapchainImageIndex, frameInFlightIndex)));
			OrderedAttachments.ForEach(attachment => hasher.Hash(attachment.GetHash(swapchainImageIndex, frameInFlightIndex)));
			return hasher.Value;
        }
	}

	public class DVkRenderPass
    {
		public Vulkan.VkRenderPass VkRenderPass;
		public DVkRenderPassBase Base;

        public ulong GetHash(uint swapchainImageIndex, uint frameInFlightIndex) => Base.GetHash(swapchainImageIndex, frameInFlightIndex);
    }

	public class DVkAttachment
    {
		public Vulkan.VkAttachmentDescription Description;
		public RenderPassAttachment RenderPassAttachment;

        /// <summary>
        /// Only the linked RenderPassAttachment contributes to the key; Description is not hashed.
        /// </summary>
        public ulong GetHash(uint swapchainImageIndex, uint frameInFlightIndex) => RenderPassAttachment.GetHash(swapchainImageIndex, frameInFlightIndex);
    }

	public class RenderPass : IComparable<RenderPass>
	{
		/// <summary>
		/// Callback that records this pass's draw commands, given the bound pipeline, its layout,
		/// the target command buffer and a drawing context object.
		/// </summary>
		public delegate void CommandBufferDelegate(Vulkan.VkPipeline pipeline, Vulkan.VkPipelineLayout pipelineLayout,
			Vulkan.VkCommandBuffer commandBuffer, Drawing2DInfo contextObject);
		public CommandBufferDelegate CommandBuffer;

		public PipelineInfo PipelineInfo;
		public string Name = "default";

		private List<RenderPassImageDependency> _dependencies = new List<RenderPassImageDependency>();

		public ReadOnlyCollection<RenderPassImageDependency> Dependencies
		{
			// AsReadOnly wraps the current list, so later AddDependency calls show through an
			// existing wrapper. After the setter replaces the list, older wrappers keep showing
			// the old one.
			get { return _dependencies.AsReadOnly(); }
			// Unlinks this pass from every old image first. Then each new dependency goes through
			// AddDependency so its image learns about this pass as a reader.
			set
			{
				// Remove this pass from image resource wirings
				foreach (var current in _dependencies)
				{
					current.ImageResource.ReadInPasses.Remove(this);
				}

				_dependencies = new List<RenderPassImageDependency>();
                foreach (var current in value)
                {
                    AddDependency(current);
                }
			}
		}
		/// <summary>
		/// Unlike AddColorAttachment, no Contains check is made before adding this pass to
		/// ReadInPasses.
		/// </summary>
		public void AddDependency(RenderPassImageDependency dependency)
        {
			_dependencies.Add(dependency);
			dependency.ImageResource.ReadInPasses.Add(this);
        }

		private List<RenderPassAttachment> _colorAttachments = new List<RenderPassAttachment>();

		public ReadOnlyCollection<RenderPassAttachment> ColorAttachments
		{
			get { return _colorAttachments?.AsReadOnly(); }
			set
			{
				// Remove this pass from image resource wirings
				foreach (var current in _colorAttachments)
				{
					current.ImageResource.WrittenInPasses.Remove(this);
				}

				_colorAttachments = new List<RenderPassAttachment>();
				foreach (var current in value)
                {
					AddColorAttachment(current);
                }
			}
        }
		/// <summary>
		/// The Contains check keeps this pass listed once even when several color attachments share
		/// one image.
		/// </summary>
		public void AddColorAttachment(RenderPassAttachment attachment)
        {
			_colorAttachments.Add(attachment);
			if (!attachment.ImageResource.WrittenInPasses.Contains(this))
            {
				attachment.ImageResource.WrittenInPasses.Add(this);
            }
        }

		private RenderPassAttachment _depthAttachment;

		public RenderPassAttachment DepthAttachment
		{
			get { return _depthAttachment; }
			// The old image (if any) is unlinked before the new one is linked. The value and its
			// ImageResource are dereferenced, so both must be non-null.
			set
			{
				_depthAttachment?.ImageResource.WrittenInPasses.Remove(this);
				_depthAttachment = value;
				_depthAttachment.ImageResource.WrittenInPasses.Add(this);
			}
		}

		private RenderPassAttachment _resolveAttachment;

		public RenderPassAttachment ResolveAttachment
        {
			get { return _resolveAttachment; }
			set
            {
				_resolveAttachment?.ImageResource.WrittenInPasses.Remove(this);
				_resolveAttachment = value;
				_resolveAttachment.ImageResource.WrittenInPasses.Add(this);
			}
        }

		/// <summary>
		/// Unlike the other attachments, InputAttachment is neither linked into the image graph nor
		/// included in GetHash.
		/// </summary>
		public RenderPassAttachment InputAttachment;

		/// <summary>
		/// Unlinks this pass from every image it writes or reads, but keeps its own attachment and
		/// dependency lists intact.
		/// </summary>
		public void ResetGraphDependencies()
        {
			DepthAttachment?.ImageResource.WrittenInPasses.Remove(this);
			ResolveAttachment?.ImageResource.WrittenInPasses.Remove(this);
			ColorAttachments.ForEach(colorAttachment => colorAttachment.ImageResource.WrittenInPasses.Remove(this));
			Dependencies.ForEach(dependency => dependency.ImageResource.ReadInPasses.Remove(this));
		}

		/// <summary>
		/// Returns true when a depends on b, directly or transitively. It starts from the images a
		/// reads and looks at the passes that write them, then follows those passes' dependencies.
		/// Example: a reads X, X is written by P, and P reads Y, which b writes, so the result is
		/// true. Passes are identified by Name and each name is expanded once.
		/// </summary>
		private bool DepthFirstDependencySearch(RenderPass a, RenderPass b)
        {
			if (a.Name == b.Name)
			{
				return false;
			}

			// If all elements in the stack have been iterated over, then no cyclic dependency exists.
			// If this pass is depended on by the other, then cyclic dependency exists.
			var visited = new HashSet<string>();
			var stack = new Stack<RenderPassImageResource>(a.Dependencies.Select(x => x.ImageResource));
			while (stack.TryPop(out RenderPassImageResource current))
			{
				foreach (var pass in current.WrittenInPasses)
				{
					if (pass.Name == b.Name)
					{
						return true;
					}
					else if (pass.Name == a.Name)
					{
						// Reaching a pass named like the start pass is treated as a cycle, so two
						// passes that share a name also throw here.
						throw new Exception("Circular render graph detected!");
					}
					else if (visited.Contains(pass.Name))
					{
						continue;
					}

					visited.Add(pass.Name);

					foreach (var dependency in pass.Dependencies)
                    {
						stack.Push(dependency.ImageResource);
                    }
				}
			}

			return false;
        }

		/// <summary>
		/// Returns 1 when this pass depends on the other, so an ascending sort puts producers
		/// first. Example: if "blur" reads an image written by "scene", blur.CompareTo(scene) is 1.
		/// </summary>
		public int CompareTo(RenderPass other)
		{
			if (other == null)
			{
				return 1;
			}
			// A matching configuration hash counts as equal even for distinct objects.
			if (this == other || GetHash() == other.GetHash())
			{
				return 0;
			}

			// Check for dependency structure
			if (DepthFirstDependencySearch(this, other))
            {
				return 1;
            }
			else if (DepthFirstDependencySearch(other, this))
            {
				return -1;
            }

			// Check for image resource X size constraints
			foreach (RenderPassAttachment current in ColorAttachments)
			{
				foreach (RenderPassAttachment otherColorAttachment in other.ColorAttachments)
				{
					bool widthDiffers = Math.Abs(otherColorAttachment.ImageResource.PhysicalImageResource.Width - current.ImageResource.PhysicalImageResource.Width) > float.Epsilon;
					bool heightDiffers = Math.Abs(otherColorAttachment.ImageResource.PhysicalImageResource.Height - current.ImageResource.PhysicalImageResource.Height) > float.Epsilon;
					if (widthDiffers || heightDiffers)
					{
						return string.CompareOrdinal(Name, other.Name);
					}
				}
			}
			// Depth and resolve sizes are compared only when both passes have that attachment.
			if (DepthAttachment != null && other.DepthAttachment != null)
			{
				bool widthDiffers = Math.Abs(DepthAttachment.ImageResource.PhysicalImageResource.Width - other.DepthAttachment.ImageResource.PhysicalImageResource.Width) > float.Epsilon;
				bool heightDiffers = Math.Abs(DepthAttachment.ImageResource.PhysicalImageResource.Height - other.DepthAttachment.ImageResource.PhysicalImageResource.Height) > float.Epsilon;
				if (widthDiffers || heightDiffers)
				{
					return string.CompareOrdinal(Name, other.Name);
				}
			}
			if (ResolveAttachment != null && other.ResolveAttachment != null)
			{
				bool widthDiffers = Math.Abs(ResolveAttachment.ImageResource.PhysicalImageResource.Width - other.ResolveAttachment.ImageResource.PhysicalImageResource.Width) > float.Epsilon;
				bool heightDiffers = Math.Abs(ResolveAttachment.ImageResource.PhysicalImageResource.Height - other.ResolveAttachment.ImageResource.PhysicalImageResource.Height) > float.Epsilon;
				if (widthDiffers || heightDiffers)
				{
					return string.CompareOrdinal(Name, other.Name);
				}
			}

			// Zero here means the passes are unrelated and of matching size, so their relative
			// order is left to the sort.
			return 0;
		}

		/// <summary>
		/// Folds in name, pipeline info, dependencies, color attachments, and depth and resolve
		/// when set. The indices are forwarded only to the attachments. The CommandBuffer callback
		/// is excluded.
		/// </summary>
		public ulong GetHash(uint swapchainImageIndex = 0, uint frameInFlightIndex = 0)
        {
			Hasher hasher = new Common.Utilities.Hasher();
			hasher.Hash(Name);
			hasher.Hash(PipelineInfo.GetHash(0));
			foreach (var dependency in _dependencies)
			{
				hasher.Hash(dependency.GetHash());
			}
			foreach (var colorAttachment in _colorAttachments)
            {
				hasher.Hash(colorAttachment.GetHash(swapchainImageIndex, frameInFlightIndex));
            }
			if (_depthAttachment != null)
			{
				hasher.Hash(_depthAttachment.GetHash(swapchainImageIndex, frameInFlightIndex));
			}
			if (_resolveAttachment != null)
			{
				hasher.Hash(_resolveAttachment.GetHash(swapchainImageIndex, frameInFlightIndex));
			}
			return hasher.Value;
        }

		/// <summary>
		/// Adds the callback's declaring type name and method name. This separates passes whose
		/// configuration matches but whose recording callbacks differ. Two delegates to the same
		/// method on different targets still hash alike.
		/// </summary>
		public ulong GetHashWithCommandBuffer(uint swapchainImageIndex = 0, uint frameInFlightIndex = 0)
        {
			Hasher hasher = new Common.Utilities.Hasher();
			hasher.Hash(GetHash(swapchainImageIndex, frameInFlightIndex));
			hasher.Hash(CommandBuffer?.Method.DeclaringType?.FullName);
			hasher.Hash(CommandBuffer?.Method.Name);
			return hasher.Value;
		}
	}
}
