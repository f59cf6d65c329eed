/*
 * Declares a list item type inheriting Common.Controls.ListItem unchanged.
 */
namespace Field.Views
{
    public class ElementInfoItem : Common.Controls.ListItem
    {
        public ElementInfoItem()
        {
        }
    }
}
