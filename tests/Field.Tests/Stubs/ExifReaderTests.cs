/*
 * Builds a minimal JPEG in memory with an EXIF block and checks what ExifReader.ReadJpeg reports
 * from it. It also checks that input which is not a JPEG gives an invalid result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ExifLib;
using Xunit;

namespace Field.Tests.Stubs
{
	/// <summary>
	/// Photo metadata (taken time, orientation) is read from the JPEG's own EXIF block.
	/// </summary>
	public class ExifReaderTests
	{
		// A 1x1 JPEG header with an EXIF block: IFD0 holds Orientation and DateTime and points to the
		// Exif IFD, which holds DateTimeOriginal.
		static byte[] JpegWithExif(ushort orientation, string dateTime, string dateTimeOriginal)
		{
			// TIFF data in little-endian order ("II"); every offset below counts from its start.
			var tiff = new List<byte>();
			// Little-endian writers: the low byte comes first.
			void U16(int v) { tiff.Add((byte)v); tiff.Add((byte)(v >> 8)); }
			void U32(int v) { U16(v & 0xFFFF); U16(v >> 16); }
			// Each IFD entry is 12 bytes: tag, type, count, then a value or an offset.
			void Entry(int tag, int type, int count, int value) { U16(tag); U16(type); U32(count); U32(value); }

			tiff.AddRange(Encoding.ASCII.GetBytes("II"));
			U16(42);
			U32(8);
			// An 8-byte header, a 2-byte entry count, three 12-byte entries and a 4-byte next-IFD
			// offset make 50, where the DateTime text starts.
			const int ifd0End = 8 + 2 + 3 * 12 + 4;
			// The Exif IFD follows the 20-byte DateTime text, so each date string must be exactly
			// 19 characters plus its NUL.
			const int exifIfd = ifd0End + 20;
			U16(3);
			Entry(0x0112, 3, 1, orientation);
			Entry(0x0132, 2, 20, ifd0End);
			Entry(0x8769, 4, 1, exifIfd);
			// Zero means no further IFD follows.
			U32(0);
			tiff.AddRange(Encoding.ASCII.GetBytes(dateTime + "\0"));
			U16(1);
			// A 2-byte count, one 12-byte entry and a 4-byte next offset put the DateTimeOriginal
			// text 18 bytes after the Exif IFD.
			Entry(0x9003, 2, 20, exifIfd + 2 + 12 + 4);
			U32(0);
			tiff.AddRange(Encoding.ASCII.GetBytes(dateTimeOriginal + "\0"));

			var jpeg = new List<byte> { 0xFF, 0xD8, 0xFF, 0xE1 };
			// The APP1 length counts its own two bytes and the six-byte Exif header besides the
			// TIFF data.
			var app1Length = 2 + 6 + tiff.Count;
			jpeg.Add((byte)(app1Length >> 8));
			jpeg.Add((byte)app1Length);
			jpeg.AddRange(Encoding.ASCII.GetBytes("Exif\0\0"));
			jpeg.AddRange(tiff);
			jpeg.AddRange(new byte[] { 0xFF, 0xC0, 0x00, 0x0B, 0x08, 0x00, 0x01, 0x00, 0x01, 0x01, 0x01, 0x11, 0x00 });
			jpeg.AddRange(new byte[] { 0xFF, 0xD9 });
			return jpeg.ToArray();
		}

		[Fact]
		public void ReadsTheTakenTimesAndOrientationFromTheExifBlock()
		{
			var bytes = JpegWithExif(6, "2021:05:06 07:08:09", "2021:05:06 07:00:01");

			var info = ExifReader.ReadJpeg(new MemoryStream(bytes));

			Assert.True(info.IsValid);
			Assert.Equal(ExifOrientation.RightTop, info.Orientation);
			Assert.Equal("2021:05:06 07:08:09", info.DateTime);
			Assert.Equal("2021:05:06 07:00:01", info.DateTimeOriginal);
			Assert.Equal((1, 1), (info.Width, info.Height));
		}

		[Fact]
		public void AStreamThatIsNoJpegGivesAnInvalidResult()
		{
			var info = ExifReader.ReadJpeg(new MemoryStream(Encoding.ASCII.GetBytes("not a picture")));

			// An invalid result leaves the dates unset.
			Assert.False(info.IsValid);
			Assert.Null(info.DateTimeOriginal);
		}
	}
}
