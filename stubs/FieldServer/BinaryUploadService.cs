// Stands in for the binary upload service (Field.Services.BinaryUploadClient's server, binaryupload.aspx): a whole
// file (Upload3) goes into an upload slot the field service handed out, once, and only when its checksum (the app's
// URL-safe SHA-256) matches the bytes.
using Common.Utilities;

namespace FieldServer
{
	public class BinaryUploadService : RpcService
	{
		public BinaryUploadService(ServerData data) : base(data)
		{
		}

		public void Upload3(byte[] fileData, string filename, string slotGuid, string checksum)
		{
			if (slotGuid == null || !Data.UploadSlots.TryGetValue(slotGuid, out var slot))
				throw new CommandFailure(InvalidInput, "unknown upload slot " + slotGuid);
			if (slot.Data != null)
				throw new CommandFailure(InvalidInput, "the upload slot " + slotGuid + " is already used");
			if (fileData == null || checksum != SHA256Tool.UrlSafeSHA256(fileData))
				throw new CommandFailure(InvalidInput, "the checksum does not match the file");
			slot.FileName = filename;
			slot.Data = fileData;
		}
	}
}
