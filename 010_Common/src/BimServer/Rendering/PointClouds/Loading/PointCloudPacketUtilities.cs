namespace BimServer.Rendering.PointClouds.Loading
{
    /// <summary>
    /// Sizes of the point packets a point cloud is loaded in.
    /// </summary>
    public static class PointCloudPacketUtilities
    {
        /// <summary>
        /// The largest unpacked packet: 65536 points of 6 position and 3 colour bytes.
        /// </summary>
        public const int MaxDecompressedFileSize = 65536 * 9;
    }
}
