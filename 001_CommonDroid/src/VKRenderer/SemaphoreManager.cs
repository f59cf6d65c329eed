/*
 * Keeps one Vulkan semaphore per caller-chosen index, creating it on first request and reusing it
 * afterwards. Each is stored as a one-element array so callers receive an array directly. Reset
 * hands every stored array and a queue to DVkHelpers.CleanupUnsafeSemaphores, and Dispose destroys
 * them all and empties the map.
 */
using System;
using System.Collections.Generic;
using Common.Droid.VKRenderer.DVkCore;
using Vulkan;

namespace Common.Droid.VKRenderer;

public class SemaphoreManager : IDisposable
{
    private readonly DVkInstance _dVkInstance;
    private readonly Dictionary<uint, VkSemaphore[]> _semaphores = new();

    public SemaphoreManager(DVkInstance dVkInstance)
    {
        _dVkInstance = dVkInstance;
    }

    public unsafe void CreateSemaphore(uint index)
    {
        // Returning early means an index is never given a second semaphore that would replace the
        // first.
        if (_semaphores.ContainsKey(index)) return;

        VkSemaphoreCreateInfo createInfo = new()
        {
            sType = VkStructureType.SemaphoreCreateInfo
        };

        VkSemaphore semaphore;
        
        DVkHelpers.AssertSuccess(VulkanNative.vkCreateSemaphore(_dVkInstance.Device, &createInfo, IntPtr.Zero, &semaphore),
            "Failed to create semaphore!");

        _semaphores[index] = new[] {semaphore};
    }

    public VkSemaphore[] GetSemaphore(uint index)
    {
        if (!_semaphores.ContainsKey(index)) CreateSemaphore(index);

        return _semaphores[index];
    }

    public void ResetSemaphore(DVkQueue queue, uint signalIndex)
    {
        if (!_semaphores.ContainsKey(signalIndex)) return;

        VkSemaphore[] semaphore = GetSemaphore(signalIndex);
        DVkHelpers.CleanupUnsafeSemaphores(queue, semaphore);
    }

    public void Reset(DVkQueue queue)
    {
        // Enumerating Keys while calling ResetSemaphore works because each key exists, so
        // GetSemaphore never adds an entry during the loop.
        foreach (uint key in _semaphores.Keys) ResetSemaphore(queue, key);
    }

    public void Dispose()
    {
        foreach (VkSemaphore[] semaphores in _semaphores.Values)
        foreach (VkSemaphore semaphore in semaphores)
            VulkanNative.vkDestroySemaphore(_dVkInstance.Device, semaphore, IntPtr.Zero);

        _semaphores.Clear();
    }
}
