/*
 * Copies a StreamedDataSet's bytes into a new array, starting at its Offset, either as they are or
 * with each element widened to four bytes.
 */
using System.IO;
using BimServer.Rendering.DC2;

namespace Common.Droid.VKRenderer
{
	internal static class StreamExtension
	{
		internal static byte[] GetData(this StreamedDataSet dataSet, int newSize = 0, bool force32Bit = false)
		{
			dataSet.Data.Seek(dataSet.Offset, SeekOrigin.Begin);
			byte[] bufferData;
			
			if (force32Bit)
			{
				// Size 12 with Stride 2 gives a 24-byte array; each pass reads 2 bytes into the
				// start of a 4-byte slot and leaves the rest zero.
				bufferData = new byte[dataSet.Size * 4 / dataSet.Stride];
				for (int i = 0; i < bufferData.Length; i += 4)
				{
					dataSet.Data.Read(bufferData, i, dataSet.Stride);
				}
			}
			else
			{
				bufferData = new byte[newSize == 0 ? dataSet.Size : newSize];
				dataSet.Data.Read(bufferData, 0, dataSet.Size);
			}

			return bufferData;
		}
	}
}
