// Stands in for Syncfusion.Pdf.Interactive's PdfListFieldItemCollection: the entries of a list or combo box, in order.
using System.Collections;
using System.Collections.Generic;

namespace Syncfusion.Pdf.Interactive
{
    /// <summary>
    /// Keeps the entries in a plain List in insertion order; Add returns the new entry's index, and
    /// every other member passes straight to that list.
    /// </summary>
    public class PdfListFieldItemCollection : IEnumerable<PdfListFieldItem>
    {
        private readonly List<PdfListFieldItem> _items = new List<PdfListFieldItem>();

        public int Count => _items.Count;

        public PdfListFieldItem this[int index] => _items[index];

        public int Add(PdfListFieldItem item)
        {
            _items.Add(item);
            return _items.Count - 1;
        }

        public void Insert(int index, PdfListFieldItem item)
        {
            _items.Insert(index, item);
        }

        public void Remove(PdfListFieldItem item)
        {
            _items.Remove(item);
        }

        public void RemoveAt(int index)
        {
            _items.RemoveAt(index);
        }

        public void Clear()
        {
            _items.Clear();
        }

        public bool Contains(PdfListFieldItem item)
        {
            return _items.Contains(item);
        }

        public int IndexOf(PdfListFieldItem item)
        {
            return _items.IndexOf(item);
        }

        public IEnumerator<PdfListFieldItem> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
