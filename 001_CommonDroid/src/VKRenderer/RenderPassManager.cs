/*
 * Turns an ordered list of RenderPass definitions into Vulkan render passes. Passes are first
 * grouped greedily by matching attachment size and sample count, and each group becomes one
 * VkRenderPass whose members are its subpasses. For each group, attachment descriptions are kept
 * once per physical image, every reference points into that shared list, and subpass dependencies
 * are derived from the image dependencies each pass declares. Created render passes are cached by
 * the hash of their subpasses and attachments, so an identical group reuses the existing handle,
 * and Dispose destroys every cached handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Droid.VKRenderer.DVkCore;
using Common.Utilities;
using Vulkan;

namespace Common.Droid.VKRenderer;

public class RenderPassManager : IDisposable
{
    /// <summary>
    /// Equals Vulkan's VK_SUBPASS_EXTERNAL (~0U), which names work outside the render pass as the
    /// source of a dependency.
    /// </summary>
    private const uint VK_SUBPASS_EXTERNAL = uint.MaxValue;

    private readonly DVkInstance _dVkInstance;
    /// <summary>
    /// Owns every VkRenderPass this class creates, keyed by DVkRenderPassBase.GetHash(); entries
    /// are only ever added, and Dispose destroys them.
    /// </summary>
    private readonly Dictionary<ulong, VkRenderPass> _cachedRenderPasses = new();

    public RenderPassManager(DVkInstance dVkInstance)
    {
        _dVkInstance = dVkInstance;
    }

    /// <summary>
    /// Returns one DVkRenderPass per subpass group, in group order. Inside a group each RenderPass
    /// becomes a subpass numbered by its position, and all of its attachments go into one indexed
    /// dictionary, so a physical image used by several subpasses is described once.
    /// </summary>
    public unsafe List<DVkRenderPass> RequestRenderPasses(List<RenderPass> unscheduledRenderPasses)
    {
        List<DVkRenderPass> scheduledRenderPasses = new();
        List<List<RenderPass>> groupedSubpassesList = SortRenderPassesIntoSubpassGroups(unscheduledRenderPasses);

        foreach (List<RenderPass> renderPasses in groupedSubpassesList)
        {
            List<VkSubpassDescription> subPasses = new();
            // One native list per subpass for each reference kind; the subpass descriptions hold
            // raw pointers into these lists, so they are disposed only after the render pass
            // exists.
            List<NativeList<VkAttachmentReference>> colorReferencesLists = new();
            List<NativeList<VkAttachmentReference>> inputReferencesLists = new();
            List<NativeList<VkAttachmentReference>> depthReferencesLists = new();
            List<NativeList<VkAttachmentReference>> resolveReferencesLists = new();

            List<VkSubpassDependency> subpassDependencies = new();

            // Insertion order here is the attachment index. Example: subpass 0 uses color image A
            // and subpass 1 uses A and B, giving descriptions [A, B] and color references [0] and
            // [0, 1]. The description array built from Values() must follow the same order.
            IndexedDictionary<ulong, DVkAttachment> scheduledAttachmentDescriptionsByHash = new();

            uint currentSubpassIndex = 0;

            foreach (RenderPass definedSubPass in renderPasses)
            {
                CreateColorAttachmentDescriptionsAndReferences(definedSubPass, scheduledAttachmentDescriptionsByHash,
                    out VkAttachmentReference[] colorAttachmentReferences);
                // Exactly one color list is added per subpass, so indexing by currentSubpassIndex
                // finds this subpass's list; the optional kinds are added conditionally and use
                // Last() instead.
                colorReferencesLists.Add(new NativeList<VkAttachmentReference>(colorAttachmentReferences));

                VkSubpassDescription subpassDescription = new()
                {
                    pipelineBindPoint = VkPipelineBindPoint.Graphics,
                    colorAttachmentCount = (uint) colorAttachmentReferences.Length,
                    pColorAttachments = (VkAttachmentReference*) colorReferencesLists[(int) currentSubpassIndex].Data,
                };

                // Input attachments are only looked up, not registered, so their image must
                // already be in the dictionary, from this subpass's colors or from an earlier
                // attachment in the group.
                if (definedSubPass.InputAttachment != null)
                {
                    CreateInputAttachmentDescriptionAndReference(definedSubPass, scheduledAttachmentDescriptionsByHash,
                        out VkAttachmentReference inputAttachmentReference);
                    inputReferencesLists.Add(new NativeList<VkAttachmentReference>(new[] {inputAttachmentReference}));

                    subpassDescription.inputAttachmentCount = 1;
                    subpassDescription.pInputAttachments = (VkAttachmentReference*) inputReferencesLists.Last().Data;
                }

                if (TryCreateDepthAttachmentDescriptionAndReference(definedSubPass, scheduledAttachmentDescriptionsByHash,
                    out VkAttachmentReference depthAttachmentReference))
                {
                    // The native list must outlive the loop because pDepthStencilAttachment points
                    // into it.
                    depthReferencesLists.Add(new NativeList<VkAttachmentReference>(new[] {depthAttachmentReference}));
                    subpassDescription.pDepthStencilAttachment = (VkAttachmentReference*) depthReferencesLists.Last().Data;
                }

                if (TryCreateResolveAttachmentDescriptionAndReference(definedSubPass, scheduledAttachmentDescriptionsByHash,
                    out VkAttachmentReference resolveAttachmentReference))
                {
                    resolveReferencesLists.Add(new NativeList<VkAttachmentReference>(new[] {resolveAttachmentReference}));
                    subpassDescription.pResolveAttachments = (VkAttachmentReference*) resolveReferencesLists.Last().Data;
                }

                subPasses.Add(subpassDescription);

                // scheduledRenderPasses holds only the groups finished earlier in this same call,
                // and those are what external dependencies are checked against.
                CreateSubpassDependencies(definedSubPass, renderPasses, currentSubpassIndex, scheduledRenderPasses,
                    subpassDependencies);

                currentSubpassIndex++;
            }

            // VkRenderPass starts as Null and is filled either from the cache or by
            // vkCreateRenderPass below.
            DVkRenderPass newScheduledPass = new()
            {
                VkRenderPass = VkRenderPass.Null,
                Base = new DVkRenderPassBase
                {
                    Subpasses = renderPasses,
                    OrderedAttachments = scheduledAttachmentDescriptionsByHash.Values().ToList()
                }
            };

            // A cache hit skips creation entirely, so the descriptions and dependencies built
            // above are not used for that group.
            ulong renderPassHash = newScheduledPass.Base.GetHash();
            if (_cachedRenderPasses.ContainsKey(renderPassHash))
            {
                newScheduledPass.VkRenderPass = _cachedRenderPasses[renderPassHash];
            }
            else
            {
                VkSubpassDependency[] subpassDeps = subpassDependencies.ToArray();
                VkSubpassDescription[] subpasses = subPasses.ToArray();
                VkAttachmentDescription[] descriptions = scheduledAttachmentDescriptionsByHash.Values().Select(x => x.Description).ToArray();

                // fixed pins the managed arrays so the pointers stored in createInfo stay valid
                // during the call; &subpasses[0] always has an element because every group holds
                // at least one pass.
                fixed (VkSubpassDescription* subpassesPtr = &subpasses[0])
                fixed (VkAttachmentDescription* descriptionPtr = &descriptions[0])
                fixed (VkSubpassDependency* subpassDepsPtr = subpassDeps)
                {
                    VkRenderPassCreateInfo createInfo = new()
                    {
                        sType = VkStructureType.RenderPassCreateInfo,
                        attachmentCount = (uint) descriptions.Length,
                        pAttachments = descriptionPtr,
                        subpassCount = (uint) subPasses.Count,
                        pSubpasses = subpassesPtr,
                    };

                    if (subpassDependencies.Any())
                    {
                        createInfo.dependencyCount = (uint) subpassDependencies.Count;
                        createInfo.pDependencies = subpassDepsPtr;
                    }

                    // The handle is written straight into newScheduledPass through ref and then
                    // cached under the same hash, which also puts it among the handles Dispose
                    // destroys.
                    DVkHelpers.AssertSuccess(Vulkan.VulkanNative.vkCreateRenderPass(_dVkInstance.Device, &createInfo, IntPtr.Zero, ref newScheduledPass.VkRenderPass), "Failed to create vkRenderPass!");
                    _cachedRenderPasses.Add(renderPassHash, newScheduledPass.VkRenderPass);
                }
            }
            
            scheduledRenderPasses.Add(newScheduledPass);
            // Vulkan reads the create info only during vkCreateRenderPass, so the native reference
            // lists can be freed once it returns; on a cache hit they were never handed to Vulkan.
            colorReferencesLists.ForEach(references => references.Dispose());
            inputReferencesLists.ForEach(references => references.Dispose());
            depthReferencesLists.ForEach(references => references.Dispose());
            resolveReferencesLists.ForEach(references => references.Dispose());
        }
        
        return scheduledRenderPasses;
    }

    /// <summary>
    /// Every created render pass is cached, so this destroys all handles RequestRenderPasses has
    /// returned; none of them may still be in use.
    /// </summary>
    public void Dispose()
    {
        foreach (VkRenderPass renderPass in _cachedRenderPasses.Values)
        {
            VulkanNative.vkDestroyRenderPass(_dVkInstance.Device, renderPass, IntPtr.Zero);
        }
    }

    /// <summary>
    /// Appends this subpass's dependencies in three steps: a blank external dependency into it; an
    /// external dependency for each image it reads that a subpass of an earlier group wrote; and,
    /// for each later subpass j in the group, a blank dependency from this one plus one per image
    /// that j reads and this subpass wrote. Example: in a group of three, subpass 0 adds blank
    /// links to 1 and 2, and subpass 1 adds one to 2.
    /// </summary>
    private void CreateSubpassDependencies(RenderPass subpass, List<RenderPass> otherSubpasses, uint subpassIndex,
        List<DVkRenderPass> previouslyScheduledRenderPasses, List<VkSubpassDependency> outSubpassDependencies)
    {
        // This external dependency with empty access masks is added for every subpass, even one
        // with no image dependencies.
        outSubpassDependencies.Add(new VkSubpassDependency
        {
            srcSubpass = VK_SUBPASS_EXTERNAL,
            dstSubpass = subpassIndex,
            srcStageMask = VkPipelineStageFlags.TopOfPipe,
            dstStageMask = VkPipelineStageFlags.BottomOfPipe,
            srcAccessMask = 0,
            dstAccessMask = 0,
        });

        foreach (DVkRenderPass scheduledRenderPass in previouslyScheduledRenderPasses)
        {
            foreach (RenderPass renderPass in scheduledRenderPass.Base.Subpasses)
            {
                foreach (RenderPassImageDependency imageDependency in subpass.Dependencies)
                {
                    // Writers are matched by GetHash, so an earlier pass with an equal hash counts
                    // as having written the image.
                    bool renderPassWroteImageDependency = imageDependency.ImageResource.WrittenInPasses.Select(rp => rp.GetHash()).Contains(renderPass.GetHash());
                    
                    if (renderPassWroteImageDependency)
                    {
                        // Unlike the in-group dependencies below, these external ones do not copy
                        // DependencyFlags.
                        outSubpassDependencies.Add(new VkSubpassDependency
                        {
                            srcSubpass = VK_SUBPASS_EXTERNAL,
                            dstSubpass = subpassIndex,
                            srcStageMask = imageDependency.SourceStageMask,
                            dstStageMask = imageDependency.DestinationStageMask,
                            srcAccessMask = imageDependency.SourceAccessMask,
                            dstAccessMask = imageDependency.DestinationAccessMask,
                        });
                    }
                }
            }
        }

        // Only later subpasses are visited, so every in-group dependency points forward in index
        // order.
        for (uint j = subpassIndex + 1; j < otherSubpasses.Count; j++)
        {
            outSubpassDependencies.Add(new VkSubpassDependency
            {
                srcSubpass = subpassIndex,
                dstSubpass = j,
                srcStageMask = VkPipelineStageFlags.TopOfPipe,
                dstStageMask = VkPipelineStageFlags.BottomOfPipe,
                srcAccessMask = 0,
                dstAccessMask = 0,
            });

            foreach (RenderPassImageDependency imageDependency in otherSubpasses[(int)j].Dependencies)
            {
                // The roles are reversed here: subpass j reads the image, and this subpass must be
                // among its writers.
                bool renderPassWroteImageDependency = imageDependency.ImageResource.WrittenInPasses.Select(x => x.GetHash())
                    .Contains(subpass.GetHash());

                if (renderPassWroteImageDependency)
                {
                    outSubpassDependencies.Add(new VkSubpassDependency
                    {
                        srcSubpass = subpassIndex,
                        dstSubpass = j,
                        srcStageMask = imageDependency.SourceStageMask,
                        dstStageMask = imageDependency.DestinationStageMask,
                        srcAccessMask = imageDependency.SourceAccessMask,
                        dstAccessMask = imageDependency.DestinationAccessMask,
                        dependencyFlags = imageDependency.DependencyFlags,
                    });
                }
            }
        }
    }

    /// <summary>
    /// Registers one description per new physical image, keyed by GetHash(0, 0), and returns
    /// references in the order of subpass.ColorAttachments. If an earlier attachment in the group
    /// already registered the image, its description, including that first user's load, store and
    /// layout settings, is kept and only a reference is added.
    /// </summary>
    private void CreateColorAttachmentDescriptionsAndReferences(RenderPass subpass,
        IndexedDictionary<ulong, DVkAttachment> attachmentDescriptionsByPhysicalResourceHash, out VkAttachmentReference[] colorAttachmentReferences)
    {
        List<VkAttachmentReference> colorAttachmentReferencesList = new();

        foreach (RenderPassAttachment colorAttachment in subpass.ColorAttachments)
        {
            ulong physicalImageResourceHash = colorAttachment.ImageResource.PhysicalImageResource.GetHash(0, 0);

            if (!attachmentDescriptionsByPhysicalResourceHash.Keys().Contains(physicalImageResourceHash))
            {
                attachmentDescriptionsByPhysicalResourceHash.Add(physicalImageResourceHash, new DVkAttachment
                {
                    Description = new VkAttachmentDescription
                    {
                        format = colorAttachment.ImageResource.PhysicalImageResource.Format,
                        samples = colorAttachment.ImageResource.PhysicalImageResource.Samples,
                        loadOp = colorAttachment.TransitionInfo.LoadOp,
                        storeOp = colorAttachment.TransitionInfo.StoreOp,
                        stencilLoadOp = colorAttachment.TransitionInfo.StencilLoadOp,
                        stencilStoreOp = colorAttachment.TransitionInfo.StencilStoreOp,
                        initialLayout = colorAttachment.TransitionInfo.InitialLayout,
                        finalLayout = colorAttachment.TransitionInfo.FinalLayout
                    },
                    RenderPassAttachment = colorAttachment
                });
            }

            // The index is the image's position in the dictionary, which is also its position in
            // the final attachment array; the layout comes from this attachment, so subpasses
            // sharing an image can each use their own layout.
            colorAttachmentReferencesList.Add(new VkAttachmentReference
            {
                attachment = (uint)attachmentDescriptionsByPhysicalResourceHash.GetIndexOfKey(physicalImageResourceHash),
                layout = colorAttachment.AttachmentRefLayout,
            });
        }

        colorAttachmentReferences = colorAttachmentReferencesList.ToArray();
    }

    /// <summary>
    /// Follows the color pattern for the single optional depth attachment; when there is none it
    /// returns false with a zeroed reference, and the caller leaves pDepthStencilAttachment unset.
    /// </summary>
    private static bool TryCreateDepthAttachmentDescriptionAndReference(RenderPass subpass,
        IndexedDictionary<ulong, DVkAttachment> attachmentDescriptionsByPhysicalResourceHash, out VkAttachmentReference depthAttachmentReference)
    {
        depthAttachmentReference = new VkAttachmentReference();
        
        if (subpass.DepthAttachment == null)
        {
            return false;
        }

        ulong physicalImageResourceHash = subpass.DepthAttachment.ImageResource.PhysicalImageResource.GetHash(0, 0);

        if (!attachmentDescriptionsByPhysicalResourceHash.Keys().Contains(physicalImageResourceHash))
        {
            attachmentDescriptionsByPhysicalResourceHash.Add(physicalImageResourceHash, new DVkAttachment
            {
                Description = new VkAttachmentDescription
                {
                    format = subpass.DepthAttachment.ImageResource.PhysicalImageResource.Format,
                    samples = subpass.DepthAttachment.ImageResource.PhysicalImageResource.Samples,
                    loadOp = subpass.DepthAttachment.TransitionInfo.LoadOp,
                    storeOp = subpass.DepthAttachment.TransitionInfo.StoreOp,
                    stencilLoadOp = subpass.DepthAttachment.TransitionInfo.StencilLoadOp,
                    stencilStoreOp = subpass.DepthAttachment.TransitionInfo.StencilStoreOp,
                    initialLayout = subpass.DepthAttachment.TransitionInfo.InitialLayout,
                    finalLayout = subpass.DepthAttachment.TransitionInfo.FinalLayout
                },
                RenderPassAttachment = subpass.DepthAttachment
            });
        }
        
        depthAttachmentReference = new VkAttachmentReference
        {
            attachment = (uint)attachmentDescriptionsByPhysicalResourceHash.GetIndexOfKey(physicalImageResourceHash),
            layout = subpass.DepthAttachment.AttachmentRefLayout,
        };

        return true;
    }

    /// <summary>
    /// Mirrors the depth case for the optional resolve attachment; the caller sets
    /// pResolveAttachments only when this returns true.
    /// </summary>
    private static bool TryCreateResolveAttachmentDescriptionAndReference(RenderPass subpass,
        IndexedDictionary<ulong, DVkAttachment> attachmentDescriptionsByPhysicalResourceHash, out VkAttachmentReference resolveAttachmentReference)
    {
        resolveAttachmentReference = new VkAttachmentReference();
        
        if (subpass.ResolveAttachment == null)
        {
            return false;
        }

        ulong physicalImageResourceHash = subpass.ResolveAttachment.ImageResource.PhysicalImageResource.GetHash(0, 0);

        if (!attachmentDescriptionsByPhysicalResourceHash.Keys().Contains(physicalImageResourceHash))
        {
            attachmentDescriptionsByPhysicalResourceHash.Add(physicalImageResourceHash, new DVkAttachment
            {
                Description = new VkAttachmentDescription
                {
                    format = subpass.ResolveAttachment.ImageResource.PhysicalImageResource.Format,
                    samples = subpass.ResolveAttachment.ImageResource.PhysicalImageResource.Samples,
                    loadOp = subpass.ResolveAttachment.TransitionInfo.LoadOp,
                    storeOp = subpass.ResolveAttachment.TransitionInfo.StoreOp,
                    stencilLoadOp = subpass.ResolveAttachment.TransitionInfo.StencilLoadOp,
                    stencilStoreOp = subpass.ResolveAttachment.TransitionInfo.StencilStoreOp,
                    initialLayout = subpass.ResolveAttachment.TransitionInfo.InitialLayout,
                    finalLayout = subpass.ResolveAttachment.TransitionInfo.FinalLayout
                },
                RenderPassAttachment = subpass.ResolveAttachment
            });
        }
        
        resolveAttachmentReference = new VkAttachmentReference
        {
            attachment = (uint)attachmentDescriptionsByPhysicalResourceHash.GetIndexOfKey(physicalImageResourceHash),
            layout = subpass.ResolveAttachment.AttachmentRefLayout,
        };

        return true;
    }

    /// <summary>
    /// The layout is fixed to ShaderReadOnlyOptimal instead of taken from AttachmentRefLayout, and
    /// no description is created here.
    /// </summary>
    private static void CreateInputAttachmentDescriptionAndReference(RenderPass subpass,
        IndexedDictionary<ulong, DVkAttachment> attachmentDescriptionsByPhysicalResourceHash, out VkAttachmentReference inputAttachmentReference)
    {
        ulong physicalImageResourceHash = subpass.InputAttachment.ImageResource.PhysicalImageResource.GetHash(0, 0);
        
        inputAttachmentReference = new VkAttachmentReference
        {
            attachment = (uint)attachmentDescriptionsByPhysicalResourceHash.GetIndexOfKey(physicalImageResourceHash),
            layout = VkImageLayout.ShaderReadOnlyOptimal,
        };
    }
    
    /// <summary>
    /// Groups passes greedily in input order. A pass joins the last group when each of its color
    /// attachments, and its depth attachment if present, matches the width, height and sample count
    /// of every color attachment already in that group; otherwise it starts a new group. Earlier
    /// groups are never revisited: A and B at 1920x1080 with 1 sample, then C at 960x540, give [[A,
    /// B], [C]], and a later D at 1920x1080 opens a third group.
    /// </summary>
    private List<List<RenderPass>> SortRenderPassesIntoSubpassGroups(List<RenderPass> renderPasses)
    {
        List<List<RenderPass>> sortedRenderPasses = new();

        foreach (RenderPass rp in renderPasses)
        {
            // The first pass always opens the first group.
            if (sortedRenderPasses.Count < 1)
            {
                sortedRenderPasses.Add(new List<RenderPass>{ rp });
                
                continue;
            }
            
            // If the last group has no color attachments, this sequence is empty, the loop below
            // does not run and the pass joins that group.
            IEnumerable<RenderPassAttachment> prevPassColorAttachments = sortedRenderPasses.Last().SelectMany(x => x.ColorAttachments);

            bool canFitInSameRenderPassAsNotLast = true;

            foreach (RenderPassAttachment prevPassColorAttachment in prevPassColorAttachments)
            {
                foreach (RenderPassAttachment colorAtt in rp.ColorAttachments)
                {
                    bool attEquals = colorAtt.ImageResource.PhysicalImageResource.Width == prevPassColorAttachment.ImageResource.PhysicalImageResource.Width &&
                                 colorAtt.ImageResource.PhysicalImageResource.Height == prevPassColorAttachment.ImageResource.PhysicalImageResource.Height;
                    
                    bool samplesEquals = colorAtt.ImageResource.PhysicalImageResource.Samples == prevPassColorAttachment.ImageResource.PhysicalImageResource.Samples;
                    
                    if (!attEquals || !samplesEquals)
                    {
                        canFitInSameRenderPassAsNotLast = false;
                        // This break leaves only the inner loop; the check below sees the flag and
                        // leaves the outer loop too.
                        break;
                    }
                }
                
                // A pass without a depth attachment is compared on its color attachments alone.
                bool depthEquals = rp.DepthAttachment == null || (rp.DepthAttachment.ImageResource.PhysicalImageResource.Width == prevPassColorAttachment.ImageResource.PhysicalImageResource.Width &&
                                   rp.DepthAttachment.ImageResource.PhysicalImageResource.Height == prevPassColorAttachment.ImageResource.PhysicalImageResource.Height);
                
                bool depthSamplesMatch = rp.DepthAttachment == null || rp.DepthAttachment.ImageResource.PhysicalImageResource.Samples == prevPassColorAttachment.ImageResource.PhysicalImageResource.Samples;

                if (!canFitInSameRenderPassAsNotLast || !depthEquals || !depthSamplesMatch)
                {
                    canFitInSameRenderPassAsNotLast = false;
                    break;
                }
            }

            if (canFitInSameRenderPassAsNotLast)
            {
                sortedRenderPasses.Last().Add(rp);
                continue;
            }
            
            sortedRenderPasses.Add(new List<RenderPass> { rp });
        }
        
        return sortedRenderPasses;
    }
}
