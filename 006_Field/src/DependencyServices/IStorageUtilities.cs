/*
 * Platform contract that saves the given list of files to the downloads folder.
 */
using System.Collections.Generic;

namespace Field.DependencyServices
{
    public interface IStorageUtilities
    {
        void SaveToDownloadsFolder(List<string> filesToSave);
    }
}
