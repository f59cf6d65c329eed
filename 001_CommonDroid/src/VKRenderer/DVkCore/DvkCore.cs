/*
 * Wraps the Vulkan debug extensions and the Vulkan Memory Allocator (VMA) for the renderer.
 * DebugUtilsExt resolves the extension entry points from an instance once, when it is constructed.
 * DVkAllocator creates buffers and images through VMA and records each one in a dictionary keyed
 * by its handle, under a write lock. It returns AllocatedBuffer or AllocatedImage objects whose
 * disposal callback unregisters the handle, waits for the device queues to go idle and then frees
 * the VMA allocation. Disposing the allocator first disposes every tracked allocation and only
 * then destroys the VMA allocator. The remaining structs are small helpers for matrix layout,
 * queue family selection, descriptor cleanup and swapchain checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Vulkan;
using static XamVK.VMA;
using Matrix3x3 = RalsaRo.Geometry2D.Float3x3;

namespace Common.Droid.VKRenderer.DVkCore
{
    public partial class DebugUtilsExt
    {
        /// <summary>
        /// Managed signature for the native debug messenger callback; the
        /// VkDebugUtilsMessengerCreateInfoExt constructor turns a delegate of this type into a raw
        /// function pointer.
        /// </summary>
        public unsafe delegate VkBool32 PfnVkDebugUtilsMessengerCallbackExt(
            VkDebugUtilsMessageSeverityFlagsExt messageSeverity,
            VkDebugUtilsMessageTypeFlagsExt messageTypeFlagsExt,
            VkDebugUtilsMessengerCallbackDataExt* pCallbackData,
            void* pUserData);

        /// <summary>
        /// Message type bits are combined with bitwise OR to choose which categories are reported;
        /// for example, General | Validation is 0x3.
        /// </summary>
        [Flags]
        public enum VkDebugUtilsMessageTypeFlagsExt
        {
            VkDebugUtilsMessageTypeGeneralBitExt = 0x00000001,
            VkDebugUtilsMessageTypeValidationBitExt = 0x00000002,
            VkDebugUtilsMessageTypePerformanceBitExt = 0x00000004
        }

        /// <summary>
        /// Severity bits sit four bits apart so they can be combined in one mask; for example,
        /// Warning | Error gives 0x1100.
        /// </summary>
        [Flags]
        public enum VkDebugUtilsMessageSeverityFlagsExt
        {
            VkDebugUtilsMessageSeverityVerboseBitExt = 0x00000001,
            VkDebugUtilsMessageSeverityInfoBitExt = 0x00000010,
            VkDebugUtilsMessageSeverityWarningBitExt = 0x00000100,
            VkDebugUtilsMessageSeverityErrorBitExt = 0x00001000
        }

        /// <summary>
        /// The field order and types define the unmanaged layout this struct is marshalled with, so
        /// the fields must not be reordered.
        /// </summary>
        public struct VkDebugUtilsObjectNameInfoExt
        {
            public VkStructureType SType;
            public unsafe void* PNext;
            public VkObjectType ObjectType;
            public ulong ObjectHandle;
            public unsafe byte* PObjectName;
        }

        public struct VkDebugUtilsLabelExt
        {
            public VkStructureType SType;
            public unsafe void* PNext;
            public unsafe char* PLabelName;
            public float Color0;
            public float Color1;
            public float Color2;
            public float Color3;
        }

        /// <summary>
        /// Read through the pointer handed to the callback; each count field gives the number of
        /// elements behind the pointer that follows it.
        /// </summary>
        public struct VkDebugUtilsMessengerCallbackDataExt
        {
            public VkStructureType SType;
            public unsafe void* PNext;
            public VkDebugUtilsMessengerCallbackDataFlagsExt Flags;
            public unsafe char* PMessageIdName;
            public uint MessageIdNumber;
            public unsafe char* PMessage;
            public uint QueueLabelCount;
            public unsafe VkDebugUtilsLabelExt* PQueueLabels;
            public uint CmdBufLabelCount;
            public unsafe VkDebugUtilsLabelExt* PCmdBufLabels;
            public uint ObjectCount;
            public unsafe VkDebugUtilsObjectNameInfoExt* PObjects;
        }

        public const VkStructureType VkStructureTypeDebugUtilsMessengerCreateInfoExt = (VkStructureType)1000128004;
        public const VkStructureType VkStructureTypeDebugUtilsObjectNameInfoExt = (VkStructureType)1000128000;

        /// <summary>
        /// Resolved once in the constructor and invoked directly by callers; only the two create
        /// functions are checked for null there.
        /// </summary>
        public readonly VkCreateDebugReportCallbackExtD VkCreateDebugReportCallbackExt;
        public readonly VkDestroyDebugReportCallbackExtD VkDestroyDebugReportCallbackExt;
        public readonly VkDebugMarkerSetObjectNameExtD VkDebugMarkerSetObjectNameExt;
        public readonly VkCmdDebugMarkerBeginExtD VkCmdDebugMarkerBeginExt;
        public readonly VkCmdDebugMarkerEndExtD VkCmdDebugMarkerEndExt;
        public readonly VkCmdDebugMarkerInsertExtD VkCmdDebugMarkerInsertExt;

        public readonly VkCreateDebugUtilsMessengerExtD VkCreateDebugUtilsMessengerExt;
        public readonly VkDestroyDebugUtilsMessengerExtD VkDestroyDebugUtilsMessengerExt;
        public readonly VkSetDebugUtilsObjectNameEXTD VkSetDebugUtilsObjectNameExt;

        public unsafe delegate VkResult VkCreateDebugReportCallbackExtD(VkInstance instance, VkDebugReportCallbackCreateInfoEXT* createInfo, IntPtr allocatorPtr, out VkDebugReportCallbackEXT ret);
        public unsafe delegate void VkDestroyDebugReportCallbackExtD( VkInstance instance, VkDebugReportCallbackEXT callback, VkAllocationCallbacks* pAllocator);
        public unsafe delegate VkResult VkDebugMarkerSetObjectNameExtD(VkDevice device, VkDebugMarkerObjectNameInfoEXT* pNameInfo);
        public unsafe delegate void VkCmdDebugMarkerBeginExtD(VkCommandBuffer commandBuffer, VkDebugMarkerMarkerInfoEXT* pMarkerInfo);
        public delegate void VkCmdDebugMarkerEndExtD(VkCommandBuffer commandBuffer);
        public unsafe delegate void VkCmdDebugMarkerInsertExtD(VkCommandBuffer commandBuffer, VkDebugMarkerMarkerInfoEXT* pMarkerInfo);

        public struct VkDebugUtilsMessengerExt
        {
            public ulong Handle;
        }

        public struct VkDebugUtilsMessengerCreateInfoExt
        {
            /// <summary>
            /// Only the callback is filled in, as a raw function pointer; SType, flags and both
            /// masks start at zero and must be set by the caller.
            /// Marshal.GetFunctionPointerForDelegate does not keep the delegate alive, so the
            /// caller must hold a reference to it for as long as the messenger exists.
            /// </summary>
            public unsafe VkDebugUtilsMessengerCreateInfoExt(PfnVkDebugUtilsMessengerCallbackExt pfnUserCallbackDelegate)
            {
                SType = 0;
                PNext = default;
                Flags = 0;
                MessageSeverity = 0;
                MessageType = 0;
                PfnUserCallback = Marshal.GetFunctionPointerForDelegate(pfnUserCallbackDelegate);
                PUserData = default;
            }

            public VkStructureType SType;
            public unsafe void* PNext;
            public VkDebugUtilsMessengerCreateFlagsExt Flags;
            public VkDebugUtilsMessageSeverityFlagsExt MessageSeverity;
            public VkDebugUtilsMessageTypeFlagsExt MessageType;
            public IntPtr PfnUserCallback;
            public unsafe void* PUserData;
        }

        public unsafe delegate VkResult VkCreateDebugUtilsMessengerExtD(
            VkInstance instance,
            VkDebugUtilsMessengerCreateInfoExt* pCreateInfo,
            VkAllocationCallbacks* pAllocator,
            VkDebugUtilsMessengerExt* pMessenger);

        public unsafe delegate void VkDestroyDebugUtilsMessengerExtD(
            VkInstance instance,
            VkDebugUtilsMessengerExt messenger,
            VkAllocationCallbacks* pAllocator);

        public unsafe delegate VkResult VkSetDebugUtilsObjectNameEXTD(
            VkDevice device,
            VkDebugUtilsObjectNameInfoExt* pNameInfo);

        /// <summary>
        /// Looks up each entry point by its Vulkan name on the given instance. If either create
        /// function cannot be resolved, construction fails with a SystemException that names the
        /// extension. The other entry points are stored exactly as returned, so they can be null
        /// and should be checked before use.
        /// </summary>
        public DebugUtilsExt(VkInstance instance)
        {
            VkCreateDebugReportCallbackExt = VkInstanceExtensions.GetInstanceProcAddr<VkCreateDebugReportCallbackExtD>(instance, "vkCreateDebugReportCallbackEXT") ??
                                              throw new SystemException("Couldn't get debug report function! Make sure 'VK_EXT_debug_report' extension is enabled!");
            VkDestroyDebugReportCallbackExt = VkInstanceExtensions.GetInstanceProcAddr<VkDestroyDebugReportCallbackExtD>(instance, "vkDestroyDebugReportCallbackEXT");

            VkDebugMarkerSetObjectNameExt = VkInstanceExtensions.GetInstanceProcAddr<VkDebugMarkerSetObjectNameExtD>(instance, "vkDebugMarkerSetObjectNameEXT");
            VkSetDebugUtilsObjectNameExt = VkInstanceExtensions.GetInstanceProcAddr<VkSetDebugUtilsObjectNameEXTD>(instance, "vkSetDebugUtilsObjectNameEXT");
            VkCmdDebugMarkerBeginExt = VkInstanceExtensions.GetInstanceProcAddr<VkCmdDebugMarkerBeginExtD>(instance, "vkCmdDebugMarkerBeginEXT");
            VkCmdDebugMarkerEndExt = VkInstanceExtensions.GetInstanceProcAddr<VkCmdDebugMarkerEndExtD>(instance, "vkCmdDebugMarkerEndEXT");
            VkCmdDebugMarkerInsertExt = VkInstanceExtensions.GetInstanceProcAddr<VkCmdDebugMarkerInsertExtD>(instance, "vkCmdDebugMarkerInsertEXT");

            VkCreateDebugUtilsMessengerExt = VkInstanceExtensions.GetInstanceProcAddr<VkCreateDebugUtilsMessengerExtD>(instance, "vkCreateDebugUtilsMessengerEXT") ??
                                             throw new SystemException("Couldn't get debug utils function! Make sure 'VK_EXT_debug_utils' extension is enabled!");
            VkDestroyDebugUtilsMessengerExt = VkInstanceExtensions.GetInstanceProcAddr<VkDestroyDebugUtilsMessengerExtD>(instance, "vkDestroyDebugUtilsMessengerEXT");
        }
    }

    /// <summary>
    /// Owns one VMA allocator and keeps a registry of every live buffer and image it created, so
    /// that they can all be released together.
    /// </summary>
    public class DVkAllocator : IDisposable
    {
        public DVkAllocator(DVkInstance instance)
        {
            _instance = instance;

            // VMA receives the loader entry points taken from the instance; the table is copied
            // into unmanaged memory because VMA takes it by pointer.
            var vulkanFunctions = new VmaVulkanFunctions()
            {
                vkGetInstanceProcAddr = (IntPtr)VkInstanceExtensions.GetInstanceProcAddr(instance, "vkGetInstanceProcAddr"),
                vkGetDeviceProcAddr = (IntPtr)VkInstanceExtensions.GetInstanceProcAddr(instance, "vkGetDeviceProcAddr")
            };

            var vec = Marshal.AllocHGlobal(Marshal.SizeOf(vulkanFunctions));
            Marshal.StructureToPtr(vulkanFunctions, vec, false);

            var createInfo = new VmaAllocatorCreateInfo()
            {
                device = instance.Device.Handle,
                physicalDevice = instance.PhysicalDevice.Handle,
                instance = ((VkInstance)instance).Handle,
                pVulkanFunctions = vec
            };

            // Any failure result is raised through DVkHelpers.AssertSuccess with this message.
            DVkHelpers.AssertSuccess(vmaCreateAllocator(in createInfo, out _allocator), "Unable to create VMAllocator");
        }

        public unsafe AllocatedBuffer CreateVmaBuffer(uint size, VkBufferUsageFlags usage,
            VmaMemoryUsage memoryUsageFlags)
        {
            nint pBuffer = default;
            nint pAllocation = default;

            // A zero size throws here, before any Vulkan call is made.
            if(size == 0)
            {
                throw new Exception("Size is zero for some reason");
            }

            // Exclusive sharing means the buffer is used by one queue family at a time; VMA picks
            // the memory type from memoryUsageFlags.
            VkBufferCreateInfo info = new VkBufferCreateInfo()
            {
                sType = VkStructureType.BufferCreateInfo,
                sharingMode = VkSharingMode.Exclusive,
                size = size,
                usage = usage
            };

            VmaAllocationCreateInfo allocationCreateInfo = new VmaAllocationCreateInfo()
            {
                usage = memoryUsageFlags
            };

            DVkHelpers.AssertSuccess(vmaCreateBuffer(_allocator, new IntPtr(&info), in allocationCreateInfo, out pBuffer, out pAllocation, IntPtr.Zero), "Undefined error!");
            // The destroy callback first unregisters the handle, then waits for the queues to go
            // idle so the GPU no longer uses the buffer, and only then frees the buffer and its
            // memory together.
            var allocatedBuffer = new AllocatedBuffer(pBuffer, pAllocation, size, () =>
            {
                RemoveAllocation((ulong)(IntPtr)pBuffer);
                 _instance.Device.WaitForQueuesToIdle();
                vmaDestroyBuffer(_allocator, pBuffer, pAllocation);

            });
            AddBuffer(allocatedBuffer);

            return allocatedBuffer;
        }

        /// <summary>
        /// Creates a 2D image with one mip level and one layer, a depth of 1 and an Undefined
        /// initial layout; the caller must transition it before use.
        /// </summary>
        public unsafe AllocatedImage CreateVmaImage(uint width, uint height, VmaMemoryUsage memoryUsageFlags,
            VkImageUsageFlags usage, VkFormat format = VkFormat.R8g8b8a8Unorm,
            VkImageTiling tiling = VkImageTiling.Optimal,
            VkSampleCountFlags numSamples = VkSampleCountFlags.Count1)
        {
            ulong pImage = default;
            nint pAllocation = default;
            VkImageCreateInfo createInfo = new VkImageCreateInfo()
            {
                sType = VkStructureType.ImageCreateInfo,
                imageType = VkImageType.Image2D,
                mipLevels = 1,
                arrayLayers = 1,
                format = format,
                tiling = tiling,
                usage = usage,
                samples = numSamples,
                initialLayout = VkImageLayout.Undefined,
                sharingMode = VkSharingMode.Exclusive
            };

            createInfo.extent.width = width;
            createInfo.extent.height = height;
            createInfo.extent.depth = 1;

            VmaAllocationCreateInfo allocationCreateInfo = new VmaAllocationCreateInfo()
            {
                usage = memoryUsageFlags
            };

            DVkHelpers.AssertSuccess(
                vmaCreateImage(_allocator, new IntPtr(&createInfo), in allocationCreateInfo, out pImage, out pAllocation,
                    IntPtr.Zero), "Undefined error!");

            // Uses the same teardown order as buffers: unregister, wait for idle, then destroy.
            var allocatedImage = new AllocatedImage( pImage, pAllocation, () =>
            {
                RemoveAllocation(pImage);
                _instance.Device.WaitForQueuesToIdle();
                vmaDestroyImage(_allocator, pImage, pAllocation);
            });
            AddImage(allocatedImage);
            return allocatedImage;
        }

        public void ForcefullyDisposeAllBuffers()
        {
            // Iterates over a copied list, because each Dispose runs a destroy callback that calls
            // RemoveAllocation and would otherwise change the dictionary during the loop. Images
            // are included, since they share the same dictionary.
            foreach (var allocation in _allocatedBuffers.Values.ToList())
            {
                allocation.Dispose();
            }
        }

        private void AddBuffer(AllocatedBuffer aBuffer)
        {
            // A null handle is skipped, so empty allocations are never tracked; Dictionary.Add
            // throws on a duplicate handle.
            if ((VkBuffer)aBuffer == VkBuffer.Null)
                return;

            _writeLock.EnterWriteLock();
            try
            {
                _allocatedBuffers.Add(aBuffer.Buffer.Handle, aBuffer);
            }
            finally
            {
                _writeLock.ExitWriteLock();
            }
        }

        private void AddImage(AllocatedImage aImage)
        {
            if ((VkImage)aImage == VkImage.Null)
                return;

            _writeLock.EnterWriteLock();
            try
            {
                // Images go into the same dictionary as buffers, keyed by their raw handle value.
                _allocatedBuffers.Add(aImage.Image.Handle, aImage);
            }
            finally
            {
                _writeLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Called from each allocation's destroy callback; removing a handle that is not present
        /// does nothing.
        /// </summary>
        private void RemoveAllocation(ulong bufferHandle)
        {
            _writeLock.EnterWriteLock();
            try
            {
                _allocatedBuffers.Remove(bufferHandle);
            }
            finally
            {
                _writeLock.ExitWriteLock();
            }
        }

        public void Dispose()
        {
            // All tracked allocations are freed before vmaDestroyAllocator because they belong to
            // that allocator; the lock is disposed last because those frees still take it.
            ForcefullyDisposeAllBuffers();
            vmaDestroyAllocator(_allocator);
            _writeLock?.Dispose();
        }
        private readonly ReaderWriterLockSlim _writeLock = new();
        /// <summary>
        /// Live buffers and images, keyed by the numeric value of their Vulkan handle.
        /// </summary>
        private readonly Dictionary<ulong, VmaAllocatedBase> _allocatedBuffers = new();

        private readonly nint _allocator;
        private DVkInstance _instance;

        public static implicit operator IntPtr(DVkAllocator allocator) => allocator._allocator;
    }

    /// <summary>
    /// Holds one VMA allocation together with the callback that frees it; Dispose runs that
    /// callback at most once.
    /// </summary>
    public class VmaAllocatedBase: IDisposable
    {
        public nint Allocation;

        protected bool IsDisposed;
        protected Action Destroy;

        public VmaAllocatedBase(IntPtr allocation, Action destroy)
        {
            Allocation = allocation;
            Destroy = destroy;
        }

        /// <summary>
        /// Use only for literal types (floats, doubles etc.)
        /// </summary>
        public unsafe void MapMemory(void* source, IntPtr allocator, uint size)
        {
            // VMA writes the mapped pointer into the one-element array; each call maps, copies
            // exactly size bytes and unmaps again.
            var pData = new nint[1];
            vmaMapMemory(allocator, Allocation, pData);
            Buffer.MemoryCopy(source, pData[0].ToPointer(), size, size);
            vmaUnmapMemory(allocator, Allocation);
        }

        public unsafe void MapMemory(byte[] data, IntPtr allocator, uint bufferSize = 0)
        {
            // A bufferSize of 0 copies the whole array; fixed pins the array so it cannot move
            // during the copy.
            if (bufferSize == 0)
            {
                bufferSize = (uint)data.Length;
            }

            fixed (void* ptr = data)
            {
                var pData = new nint[1];
                vmaMapMemory(allocator, Allocation, pData);
                Buffer.MemoryCopy(ptr, pData[0].ToPointer(), bufferSize, bufferSize);
                vmaUnmapMemory(allocator, Allocation);
            }
        }

        public unsafe void MapMemory(float[] data, IntPtr allocator, uint bufferSize = 0)
        {
            if (bufferSize == 0)
            {
                // Defaults to the array's length in bytes; for example, 3 floats give 3 * 4 = 12
                // bytes.
                bufferSize = (uint)data.Length * sizeof(float);
            }

            fixed (void* ptr = data)
            {
                var pData = new nint[1];
                vmaMapMemory(allocator, Allocation, pData);
                Buffer.MemoryCopy(ptr, pData[0].ToPointer(), bufferSize, bufferSize);
                vmaUnmapMemory(allocator, Allocation);
            }
        }


        public virtual void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            // IsDisposed is set before Destroy is invoked, so a repeated or re-entrant Dispose
            // does nothing.
            IsDisposed = true;
            Destroy?.Invoke();
        }
    }
    
    public class AllocatedBuffer : VmaAllocatedBase
    {
        public VkBuffer Buffer;
        /// <summary>
        /// Byte size requested when the buffer was created.
        /// </summary>
        public uint Size;

        public AllocatedBuffer(
            nint buffer,
            nint allocation,
            uint size,
            Action destroy)
            : base(allocation, destroy)
        {
            Buffer = new VkBuffer((ulong)(IntPtr)buffer);
            Size = size;
        }

        public override void Dispose()
        {
            // With a null handle or a zero allocation, the base Dispose is never reached, so
            // Destroy does not run and IsDisposed stays false.
            if (Buffer == VkBuffer.Null || Allocation == IntPtr.Zero)
            {
                return;
            }

            base.Dispose();
        }

        public static implicit operator VkBuffer(AllocatedBuffer buffer)
        {
            // A null reference maps to VkBuffer.Null, which lets AddBuffer test for a missing
            // buffer through the cast alone.
            return buffer == null ? VkBuffer.Null : buffer.Buffer;
        }
    }

    public class AllocatedImage : VmaAllocatedBase
    {
        public VkImage Image;

        public AllocatedImage(
            ulong image,
            nint allocation,
            Action destroy)
            : base(allocation, destroy)
        {
            Image = new VkImage(image);
        }

        public override void Dispose()
        {
            // Follows the same rule as AllocatedBuffer: without an image handle and an allocation,
            // the destroy callback is never run.
            if (Image == VkImage.Null || Allocation == IntPtr.Zero)
            {
                return;
            }

            base.Dispose();
        }

        public static implicit operator VkImage(AllocatedImage image)
        {
            return image == null ? VkImage.Null : image.Image;
        }
    }

    /// <summary>
    /// Stores a 3x3 matrix as three rows of four floats, with a zero fourth element, so each row
    /// takes 16 bytes and the whole struct 48.
    /// </summary>
    public struct Matrix3X4
    {
        public Matrix3X4(OpenTK.Matrix3 mat)
        {
            M00 = mat.R0C0;
            M01 = mat.R0C1;
            M02 = mat.R0C2;
            M03 = 0;
            M10 = mat.R1C0;
            M11 = mat.R1C1;
            M12 = mat.R1C2;
            M13 = 0;
            M20 = mat.R2C0;
            M21 = mat.R2C1;
            M22 = mat.R2C2;
            M23 = 0;
        }

        /// <summary>
        /// Maps the one-based M11..M33 entries onto the zero-based fields, so M11 becomes M00 and
        /// M33 becomes M22.
        /// </summary>
        public Matrix3X4(Matrix3x3 mat)
        {
            M00 = mat.M11;
            M01 = mat.M12;
            M02 = mat.M13;
            M03 = 0;
            M10 = mat.M21;
            M11 = mat.M22;
            M12 = mat.M23;
            M13 = 0;
            M20 = mat.M31;
            M21 = mat.M32;
            M22 = mat.M33;
            M23 = 0;
        }
        public static uint Size
        {
            get
            {
                // Taken from the marshalled layout: 12 floats, or 48 bytes.
                return (uint)Marshal.SizeOf<Matrix3X4>();
            }
        }
        
        public readonly float M00;
        public readonly float M01;
        public readonly float M02;
        public readonly float M03;
        
        public readonly float M10;
        public readonly float M11;
        public readonly float M12;
        public readonly float M13;
        
        public readonly float M20;
        public readonly float M21;
        public readonly float M22;
        public readonly float M23;
    }

    public struct QueueFamilies
    {
        public uint? GraphicsFamily;
        public uint? PresentFamily;
        public VkQueueFamilyProperties GraphicsFamilyProperties;
        public VkQueueFamilyProperties PresentFamilyProperties;

        /// <summary>
        /// True only when both a graphics and a present family index have been found.
        /// </summary>
        public bool IsComplete() => GraphicsFamily.HasValue && PresentFamily.HasValue;
    }

    public struct DescriptorInfo
    {
        public VkDescriptorType Type;
        public VkDescriptorSetLayout Layout;
        public VkDescriptorPool Pool;
        public VkDescriptorSet[] Sets;

        /// <summary>
        /// Destroying the pool also frees every set allocated from it, so Sets needs no separate
        /// release; the layout is destroyed afterwards.
        /// </summary>
        public void Dispose(VkDevice device)
        {
            VulkanNative.vkDestroyDescriptorPool(device, Pool, IntPtr.Zero);
            VulkanNative.vkDestroyDescriptorSetLayout(device, Layout, IntPtr.Zero);
        }
    }

    public struct SwapChainSupportDetails
    {
        public VkSurfaceCapabilitiesKHR Capabilities;
        public VkSurfaceFormatKHR[] Formats;
        public VkPresentModeKHR[] PresentModes;

        /// <summary>
        /// Needs at least one surface format and one present mode; both arrays must already be
        /// filled, since a null array throws here.
        /// </summary>
        public bool IsAdequate() => Formats.Length != 0 && PresentModes.Length != 0;
    }

    public class DVkQueue
    {
        public DVkQueue(VkDevice device, uint queueFamilyIndex, uint queueIndex = 0)
        {
            // The queue is fetched once, at construction; queueIndex defaults to the first queue
            // of the family.
            VulkanNative.vkGetDeviceQueue(device, queueFamilyIndex, queueIndex, out _queue);
        }

        private readonly VkQueue _queue;

        public static implicit operator VkQueue(DVkQueue queue) => queue._queue;
    }    
}
