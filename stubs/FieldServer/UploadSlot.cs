// Stands in for the app's servers: a place in the binary store handed out for one file (CreateBinaryStoreUploadSlots2),
// filled once by the upload service and then named by its Guid where the file is used (a task's photo).
namespace FieldServer
{
	public class UploadSlot
	{
		public string Guid;
		public ServerUser Owner;
		public string FileName;
		public byte[] Data;
	}
}
