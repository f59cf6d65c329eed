using System;

namespace Field.Utilities
{
    /// <summary>
    /// Implementers hold a callback that the child view sets and invokes to return its result.
    /// </summary>
    public interface IComposePage
    {
        // This delegate is used to send result back from child view.
        Action<RegistrationSentResult> RegistrationSentCallback { get; set; }
    }
}
