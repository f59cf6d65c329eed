// Part of the Syncfusion PDF stand-in: writes a loaded form's changes into the PDFsharp document before saving.
// New combo boxes become /Ch fields with their /Opt entries and a widget on their page; flattened fields are
// drawn as Helvetica text clipped to their rectangle and then removed; changed fields lose their stale appearance
// streams and the form asks the reader to rebuild them (/NeedAppearances).
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using PdfSharp.Pdf;
using PdfAcroForm = PdfSharp.Pdf.AcroForms.PdfAcroForm;
using PdfSharp.Pdf.Advanced;
using Syncfusion.Pdf.Interactive;

namespace Syncfusion.Pdf.Parsing
{
    internal static class PdfFormWriter
    {
        internal const int ComboFlag = 1 << 17;
        private const string FlattenFontName = "/FlatHelv";

        public static void Apply(PdfLoadedDocument loaded, PdfLoadedForm form)
        {
            var document = loaded.Document;
            var acroForm = document.AcroForm;

            foreach (var field in form.Fields.Items.ToList())
            {
                if (field.Flatten)
                {
                    DrawText(loaded, field);
                    form.Fields.Remove(field);
                    continue;
                }

                switch (field)
                {
                    case PdfListField listField when !loaded.WrittenFields.Contains(field):
                        if (acroForm == null)
                            throw new InvalidOperationException("The document has no interactive form to add the field to.");
                        WriteListField(loaded, acroForm, listField, form.ReadOnly);
                        loaded.WrittenFields.Add(field);
                        break;
                    case PdfLoadedField loadedField:
                        if (form.ReadOnly)
                            loadedField.ReadOnly = true;
                        loadedField.ApplyFlags();
                        if (loadedField.ValueChanged)
                        {
                            foreach (var widget in loadedField.Widgets)
                                widget.Elements.Remove("/AP");
                        }
                        break;
                }
            }

            acroForm?.Elements.SetBoolean("/NeedAppearances", true);
        }

        private static void WriteListField(PdfLoadedDocument loaded, PdfAcroForm acroForm, PdfListField field, bool formReadOnly)
        {
            var document = loaded.Document;
            var page = loaded.PageOf(field.Page) ?? loaded.Pages.FirstOrDefault();
            if (page == null)
                throw new InvalidOperationException("The document has no page for the field.");

            var dictionary = new PdfDictionary(document);
            document.Internals.AddObject(dictionary);
            dictionary.Elements.SetName("/Type", "/Annot");
            dictionary.Elements.SetName("/Subtype", "/Widget");
            dictionary.Elements.SetName("/FT", "/Ch");
            dictionary.Elements.SetString("/T", field.Name ?? string.Empty);

            var flags = ComboFlag;
            if (field is PdfComboBoxField combo && combo.Editable)
                flags |= PdfLoadedComboBoxField.EditFlag;
            if (field.ReadOnly || formReadOnly)
                flags |= PdfLoadedField.ReadOnlyFlag;
            dictionary.Elements.SetInteger("/Ff", flags);

            var options = new PdfArray(document);
            foreach (var item in field.Items)
            {
                var pair = new PdfArray(document);
                pair.Elements.Add(new PdfString(item.Value ?? string.Empty));
                pair.Elements.Add(new PdfString(item.Text ?? string.Empty));
                options.Elements.Add(pair);
            }
            dictionary.Elements["/Opt"] = options;
            if (field.SelectedValue != null)
                dictionary.Elements.SetString("/V", field.SelectedValue);

            var rect = ToPdfRectangle(page, field.Bounds);
            dictionary.Elements.SetRectangle("/Rect", rect);
            dictionary.Elements.SetString("/DA", (field.Font ?? new Graphics.PdfFont("Helv", 0)).ToDefaultAppearance());
            dictionary.Elements.SetInteger("/F", 4);
            dictionary.Elements.SetReference("/P", page.Page);

            var fields = acroForm.Elements.GetArray("/Fields");
            if (fields == null)
            {
                fields = new PdfArray(document);
                acroForm.Elements["/Fields"] = fields;
            }
            fields.Elements.Add(dictionary.Reference);

            var annots = page.Page.Elements.GetArray("/Annots");
            if (annots == null)
            {
                annots = new PdfArray(document);
                page.Page.Elements["/Annots"] = annots;
            }
            annots.Elements.Add(dictionary.Reference);

            // The default appearance names Helv: the form's resources must hold it.
            EnsureFont(document, acroForm.Elements, "/DR", "/Helv");
        }

        /// <summary>
        /// Flattening here draws only the field's display text, in Helvetica on one line, and shows
        /// characters past Latin-1 as '?'. The library flattens a field by stamping its whole
        /// appearance, with border, background and font, into the page.
        /// </summary>
        private static void DrawText(PdfLoadedDocument loaded, PdfField field)
        {
            var page = loaded.PageOf(field.Page);
            if (page == null || field.Bounds.Width <= 0 || field.Bounds.Height <= 0)
                return;
            var text = field.DisplayText ?? string.Empty;
            var rect = ToPdfRectangle(page, field.Bounds);
            var size = field.Font != null && field.Font.Size > 0 ? field.Font.Size : Math.Min(12, Math.Max(4, (rect.Height - 2) * 0.7));
            var x = rect.X1 + 2;
            var y = rect.Y1 + (rect.Height - size) / 2 + size * 0.22;

            var content = new StringBuilder();
            content.Append("q ");
            content.AppendFormat(CultureInfo.InvariantCulture, "{0:0.###} {1:0.###} {2:0.###} {3:0.###} re W n ", rect.X1, rect.Y1, rect.Width, rect.Height);
            content.AppendFormat(CultureInfo.InvariantCulture, "BT {0} {1:0.###} Tf 0 g {2:0.###} {3:0.###} Td (", FlattenFontName, size, x, y);
            foreach (var c in text)
            {
                if (c == '(' || c == ')' || c == '\\')
                    content.Append('\\');
                content.Append(c <= 255 && c != '\r' && c != '\n' ? c : c == '\n' || c == '\r' ? ' ' : '?');
            }
            content.Append(") Tj ET Q\n");

            var pdfPage = page.Page;
            // The page's own drawing is wrapped in q/Q so its graphics state can't move the added text.
            pdfPage.Contents.PrependContent().CreateStream(Encoding.ASCII.GetBytes("q\n"));
            pdfPage.Contents.AppendContent().CreateStream(Encoding.Latin1.GetBytes("Q\n" + content));

            var resources = pdfPage.Elements.GetDictionary("/Resources");
            if (resources == null)
            {
                resources = new PdfDictionary(loaded.Document);
                pdfPage.Elements["/Resources"] = resources;
            }
            EnsureFont(loaded.Document, resources.Elements, null, FlattenFontName);
        }

        /// <summary>Adds a Helvetica font under the name to the /Font dictionary (of the /DR entry when given).</summary>
        private static void EnsureFont(PdfDocument document, PdfDictionary.DictionaryElements elements, string resourcesKey, string fontName)
        {
            var owner = elements;
            if (resourcesKey != null)
            {
                var resources = elements.GetDictionary(resourcesKey);
                if (resources == null)
                {
                    resources = new PdfDictionary(document);
                    elements[resourcesKey] = resources;
                }
                owner = resources.Elements;
            }
            var fonts = owner.GetDictionary("/Font");
            if (fonts == null)
            {
                fonts = new PdfDictionary(document);
                owner["/Font"] = fonts;
            }
            if (fonts.Elements.ContainsKey(fontName))
                return;
            var font = new PdfDictionary(document);
            font.Elements.SetName("/Type", "/Font");
            font.Elements.SetName("/Subtype", "/Type1");
            font.Elements.SetName("/BaseFont", "/Helvetica");
            font.Elements.SetName("/Encoding", "/WinAnsiEncoding");
            fonts.Elements[fontName] = font;
        }

        private static PdfRectangle ToPdfRectangle(PdfLoadedPage page, System.Drawing.RectangleF bounds)
        {
            var top = page.Top;
            return new PdfRectangle(new PdfSharp.Drawing.XPoint(bounds.X, top - bounds.Y - bounds.Height), new PdfSharp.Drawing.XPoint(bounds.X + bounds.Width, top - bounds.Y));
        }
    }
}
