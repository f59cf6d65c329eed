// Stands in for Syncfusion.Pdf.Parsing's PdfLoadedComboBoxField: a drop-down field read from a document. Its
// entries come from /Opt; the selected value is /V.
using System.Collections.Generic;
using PdfSharp.Pdf;
using PdfReference = PdfSharp.Pdf.Advanced.PdfReference;

namespace Syncfusion.Pdf.Parsing
{
    public class PdfLoadedComboBoxField : PdfLoadedField
    {
        internal const int EditFlag = 1 << 18;

        internal PdfLoadedComboBoxField(PdfDictionary dictionary, string fullName, List<PdfDictionary> widgets, PdfLoadedDocument document)
            : base(dictionary, fullName, widgets, document)
        {
        }

        public string SelectedValue
        {
            get => Value;
            set => Value = value;
        }

        public bool Editable => (Flags & EditFlag) != 0;

        /// <summary>The entries as (text, value) pairs.</summary>
        public IList<(string Text, string Value)> Values
        {
            // The list is built anew from /Opt on every read, so adding to it or removing from it
            // leaves the document unchanged, unlike the library's Values collection of items.
            get
            {
                var list = new List<(string, string)>();
                var opt = Inherited("/Opt") as PdfArray;
                if (opt == null)
                    return list;
                foreach (var item in opt.Elements)
                {
                    var entry = item is PdfReference r ? r.Value : item;
                    if (entry is PdfString s)
                        list.Add((s.Value, s.Value));
                    else if (entry is PdfArray pair && pair.Elements.Count >= 2)
                        list.Add((pair.Elements.GetString(1), pair.Elements.GetString(0)));
                }
                return list;
            }
        }

        internal override string DisplayText
        {
            get
            {
                var value = Value;
                foreach (var (text, v) in Values)
                {
                    if (v == value)
                        return text;
                }
                return value ?? string.Empty;
            }
        }
    }
}
