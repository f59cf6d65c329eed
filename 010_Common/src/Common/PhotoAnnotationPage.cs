using Xamarin.Forms;

namespace Common
{
    /// <summary>
    /// The page on which a photo is annotated. Callers only ask whether it is the page on top:
    /// the file store option is left out there, and a drawing screenshot opened from it is pushed
    /// modally.
    /// </summary>
    public class PhotoAnnotationPage : ContentPage
    {
    }
}
