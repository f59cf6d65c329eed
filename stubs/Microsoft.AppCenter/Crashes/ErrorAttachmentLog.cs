// Stands in for Microsoft.AppCenter.Crashes' ErrorAttachmentLog: a text or binary file sent with an error report.
using System.Text;

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorAttachmentLog
    {
        public string FileName { get; private set; }
        public string ContentType { get; private set; }
        public byte[] Data { get; private set; }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName)
        {
            return new ErrorAttachmentLog { FileName = fileName, ContentType = "text/plain", Data = Encoding.UTF8.GetBytes(text ?? string.Empty) };
        }

        public static ErrorAttachmentLog AttachmentWithBinary(byte[] data, string fileName, string contentType)
        {
            return new ErrorAttachmentLog { FileName = fileName, ContentType = contentType, Data = data };
        }
    }
}
