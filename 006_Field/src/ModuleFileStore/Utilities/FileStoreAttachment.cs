/*
 * Turns a nullable area file revision ID, and optionally an upload ID, into an attachment object.
 * Both factories return null instead of an empty object when no ID is present.
 */
using System;

namespace Field.ModuleFileStore.Utilities
{
  public class FileStoreAttachment
  {
    public int? AreaFileRevisionID;
    [Obsolete("DO NOT USE! Only for use in data recovery 6.4 -> 6.5")]
    public int? UploadID;

    [Obsolete("DO NOT USE! Only for use in data recovery 6.4 -> 6.5")]
    public static FileStoreAttachment From(int? areaFileRevisionID, int? uploadID)
    {
      // Returns null only when both IDs are missing. If just one is set, the other stays null on
      // the result.
      if (areaFileRevisionID.HasValue == false && uploadID.HasValue == false)
        return null;

      return new FileStoreAttachment
      {
        AreaFileRevisionID = areaFileRevisionID,
        UploadID = uploadID
      };
    }

    public static FileStoreAttachment From(int? areaFileRevisionID)
    {
      if (areaFileRevisionID.HasValue == false)
        return null;

      return new FileStoreAttachment
      {
        AreaFileRevisionID = areaFileRevisionID
      };
    }
  }
}
