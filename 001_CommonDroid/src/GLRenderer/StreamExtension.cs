using System.IO;
using Android.Widget;
using BimServer.Rendering.DC2;

namespace Common.Droid.GLRenderer
{
    static class StreamExtension
    {
        /// <summary>
        /// Gets the underlying data stream, with length adjusted to accomodate the extra two bytes from floats being (presumably) padded to 4 bytes each.
        /// </summary>
        /// <param name="dataSet"></param>
        /// <param name="newSize"></param>
        /// <param name="force32Bit"></param>
        /// <returns></returns>
        internal static byte[] GetBuffer(this StreamedDataSet dataSet, int newSize = 0, bool force32Bit = false)
        {
            // Always reads from the data set's own offset, whatever the stream position was left
            // at by earlier reads.
            dataSet.Data.Seek(dataSet.Offset, SeekOrigin.Begin);

            // With force32Bit, each element of Stride bytes goes into its own 4-byte slot. For
            // example Size 12 with Stride 2 gives a 24-byte array, written at 0, 4, 8 and so on,
            // with the rest of each slot left zero.
            var returnBuffer = force32Bit ? new byte[dataSet.Size * 4 / dataSet.Stride] : new byte[newSize == 0 ? dataSet.Size : newSize];

            if (force32Bit)
            {
                for (int i = 0; i < returnBuffer.Length; i += 4)
                {
                    dataSet.Data.Read(returnBuffer, i, dataSet.Stride);
                }
            }
            else
            {
                // When newSize is larger than Size, only Size bytes are read, and the tail stays
                // zero as padding for the texture grid.
                dataSet.Data.Read(returnBuffer, 0, dataSet.Size);
            }

            return returnBuffer;
        }
    }
}
