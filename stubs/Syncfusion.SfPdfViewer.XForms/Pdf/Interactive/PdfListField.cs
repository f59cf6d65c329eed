// Stands in for Syncfusion.Pdf.Interactive's PdfListField: a new field that offers a list of entries; the
// selection is given by value (or by index).
namespace Syncfusion.Pdf.Interactive
{
    public abstract class PdfListField : PdfField
    {
        private int _selectedIndex = -1;

        protected PdfListField(PdfPageBase page, string name)
        {
            Page = page;
            Name = name;
        }

        public PdfListFieldItemCollection Items { get; } = new PdfListFieldItemCollection();

        public int SelectedIndex
        {
            get => _selectedIndex < Items.Count ? _selectedIndex : -1;
            set => _selectedIndex = value;
        }

        /// <summary>The value of the selected entry; setting a value selects the first entry with that value.</summary>
        public string SelectedValue
        {
            get => SelectedIndex >= 0 ? Items[SelectedIndex].Value : null;
            set
            {
                _selectedIndex = -1;
                for (int i = 0; i < Items.Count; i++)
                {
                    if (Items[i].Value == value)
                    {
                        _selectedIndex = i;
                        break;
                    }
                }
            }
        }

        internal override string DisplayText => SelectedIndex >= 0 ? Items[SelectedIndex].Text : string.Empty;
    }
}
