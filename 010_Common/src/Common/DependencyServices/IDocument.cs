using System;

namespace Common.DependencyServices
{
    /// <summary>
    /// Lets the user pick a document; the handler receives the local path of the picked file.
    /// </summary>
    public interface IDocument
    {
        void ShowDocumentPicker(Action<string> handler);
    }
}
