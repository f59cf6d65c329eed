// Stands in for Syncfusion.Pdf.Parsing's PdfLoadedField: a form field read from a document. It reads and writes
// the field's PDF dictionary (inherited entries such as /FT, /V, /Ff and /DA come from the parents).
using System.Collections.Generic;
using System.Drawing;
using PdfSharp.Pdf;
using PdfReference = PdfSharp.Pdf.Advanced.PdfReference;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive;

namespace Syncfusion.Pdf.Parsing
{
    /// <summary>
    /// Reads a field's data from its PDF dictionary through Inherited, which follows /Parent up to
    /// 32 levels and resolves references. Bounds turn the first widget's /Rect into top-left
    /// coordinates (Y2 700 on a 792-point page gives Y 92). A ReadOnly value that is set is held
    /// until ApplyFlags writes /Ff; setting Value writes /V and marks ValueChanged.
    /// </summary>
    public class PdfLoadedField : PdfField
    {
        internal const int ReadOnlyFlag = 1;

        private bool? _readOnly;

        internal PdfLoadedField(PdfDictionary dictionary, string fullName, List<PdfDictionary> widgets, PdfLoadedDocument document)
        {
            Dictionary = dictionary;
            Widgets = widgets;
            Document = document;
            Name = fullName;
            Page = document.PageOfWidget(widgets.Count > 0 ? widgets[0] : dictionary);
            var rect = (widgets.Count > 0 ? widgets[0] : dictionary).Elements.GetRectangle("/Rect");
            if (Page != null && !rect.IsZero)
                base.Bounds = new RectangleF((float)rect.X1, (float)(Page.Top - rect.Y2), (float)rect.Width, (float)rect.Height);
            base.Font = PdfFont.FromDefaultAppearance((Inherited("/DA") as PdfString)?.Value);
        }

        internal PdfDictionary Dictionary { get; }
        internal List<PdfDictionary> Widgets { get; }
        internal PdfLoadedDocument Document { get; }

        /// <summary>Set when the value changed, so the stale appearance streams are dropped on save.</summary>
        internal bool ValueChanged { get; set; }

        public override bool ReadOnly
        {
            get => _readOnly ?? (Flags & ReadOnlyFlag) != 0;
            set => _readOnly = value;
        }

        internal int Flags
        {
            get
            {
                var ff = Inherited("/Ff");
                return ff is PdfInteger i ? i.Value : 0;
            }
        }

        internal string FieldType => (Inherited("/FT") as PdfName)?.Value;

        internal string Value
        {
            get
            {
                var v = Inherited("/V");
                switch (v)
                {
                    case PdfString s: return s.Value;
                    case PdfName n: return n.Value.TrimStart('/');
                    case PdfArray a when a.Elements.Count > 0 && a.Elements[0] is PdfString first: return first.Value;
                    default: return null;
                }
            }
            set
            {
                if (value == null)
                    Dictionary.Elements.Remove("/V");
                else
                    Dictionary.Elements.SetString("/V", value);
                ValueChanged = true;
            }
        }

        internal override string DisplayText => Value ?? string.Empty;

        /// <summary>Writes the read-only flag when it was set through ReadOnly.</summary>
        internal void ApplyFlags()
        {
            if (!_readOnly.HasValue)
                return;
            var flags = _readOnly.Value ? Flags | ReadOnlyFlag : Flags & ~ReadOnlyFlag;
            Dictionary.Elements.SetInteger("/Ff", flags);
        }

        internal PdfItem Inherited(string key)
        {
            var d = Dictionary;
            for (int depth = 0; d != null && depth < 32; depth++)
            {
                var item = d.Elements[key];
                if (item is PdfReference reference)
                    item = reference.Value;
                if (item != null)
                    return item;
                d = d.Elements.GetDictionary("/Parent");
            }
            return null;
        }
    }
}
