/*
 * Attachment sizing modes numbered from 1: SwapchainRelative is 1, Absolute is 2.
 */
namespace Common.Droid.VKRenderer
{
    public enum AttachmentSizeType
    {
        SwapchainRelative = 1,
        Absolute,
    }
}
