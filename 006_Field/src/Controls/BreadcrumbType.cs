/*
 * Names a breadcrumb button's position: start, middle or end.
 */
using Xamarin.Forms;

namespace Field.Controls
{
    public enum BreadcrumbType
    {
        StartButton,
        MiddleButton,
        EndButton
    }
}
