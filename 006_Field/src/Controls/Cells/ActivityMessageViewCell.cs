/*
 * A view cell type with no members of its own beyond ViewCell.
 */
using Xamarin.Forms;

namespace Field.Controls.Cells
{
    public class ActivityMessageViewCell : ViewCell
    {
    }
}
