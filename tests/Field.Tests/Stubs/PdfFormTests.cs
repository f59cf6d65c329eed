/*
 * Builds a small AcroForm PDF with PdfSharp, then edits, flattens and reloads it with Syncfusion's
 * PdfLoadedDocument, and shows it in SfPdfViewer. Every step writes to a MemoryStream and rewinds
 * it before the next reader, so each check sees what was actually saved.
 */
using System.IO;
using System.Linq;
using System.Text;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Parsing;
using Syncfusion.SfPdfViewer.XForms;
using Xunit;

namespace Field.Tests.Stubs
{
	/// <summary>
	/// Checklist PDFs are filled, given drop-downs and flattened through the PDF stand-in, shown and
	/// edited in the viewer, and read back from what the viewer saves.
	/// </summary>
	public class PdfFormTests
	{
		// A one-page PDF with the text fields "Comment" and "Status".
		static MemoryStream FormPdf()
		{
			var document = new PdfDocument();
			var page = document.AddPage();
			// Each field goes into both the AcroForm's Fields and the page's Annots, because one
			// dictionary serves as field and widget at once.
			var fields = new PdfArray(document);
			var annots = new PdfArray(document);
			var y = 700;
			foreach (var name in new[] { "Comment", "Status" })
			{
				var field = new PdfDictionary(document);
				// Registered as an indirect object so it has a Reference to list below.
				document.Internals.AddObject(field);
				field.Elements.SetName("/Type", "/Annot");
				field.Elements.SetName("/Subtype", "/Widget");
				field.Elements.SetName("/FT", "/Tx");
				field.Elements.SetString("/T", name);
				// The default appearance sets Helv at 10 points in black; the reloaded drop-down's
				// font is read from it.
				field.Elements.SetString("/DA", "/Helv 10 Tf 0 g");
				// Each box is 200 wide and 20 high, and the second sits 40 points below the first.
				field.Elements.SetRectangle("/Rect", new PdfRectangle(new XPoint(50, y), new XPoint(250, y + 20)));
				field.Elements.SetReference("/P", page);
				fields.Elements.Add(field.Reference);
				annots.Elements.Add(field.Reference);
				y -= 40;
			}
			page.Elements["/Annots"] = annots;
			var acroForm = new PdfDictionary(document);
			document.Internals.AddObject(acroForm);
			acroForm.Elements["/Fields"] = fields;
			document.Internals.Catalog.Elements.SetReference("/AcroForm", acroForm);
			var stream = new MemoryStream();
			// Passing false leaves the stream open so it can be rewound and returned.
			document.Save(stream, false);
			stream.Position = 0;
			return stream;
		}

		[Fact]
		public void FilledTextAndAnAddedDropDownReadBackAfterSaving()
		{
			var saved = new MemoryStream();
			using (var document = new PdfLoadedDocument(FormPdf()))
			{
				var fields = document.Form.Fields.Cast<PdfField>().ToList();
				Assert.Equal(new[] { "Comment", "Status" }, fields.Select(f => f.Name));

				((PdfLoadedTextBoxField)fields[0]).Text = "All fine (checked)";
				var status = (PdfLoadedTextBoxField)fields[1];
				// A new combo box takes the text field's name, page, bounds and font, so the form
				// still has two fields with the same layout.
				var dropDown = new PdfComboBoxField(status.Page, status.Name) { Bounds = status.Bounds, Font = status.Font };
				dropDown.Items.Add(new PdfListFieldItem("Open", "Open"));
				dropDown.Items.Add(new PdfListFieldItem("Done", "Done"));
				dropDown.SelectedValue = "Done";
				// The old field is removed first so that no two fields share the name Status.
				document.Form.Fields.Remove(status);
				document.Form.Fields.Add(dropDown);
				document.Save(saved);
			}

			saved.Position = 0;
			using (var reloaded = new PdfLoadedDocument(saved))
			{
				var fields = reloaded.Form.Fields.Cast<PdfField>().ToList();
				Assert.Equal(2, fields.Count);
				Assert.Equal("All fine (checked)", Assert.IsType<PdfLoadedTextBoxField>(fields.Single(f => f.Name == "Comment")).Text);
				var combo = Assert.IsType<PdfLoadedComboBoxField>(fields.Single(f => f.Name == "Status"));
				Assert.Equal("Done", combo.SelectedValue);
				Assert.Equal(new[] { "Open", "Done" }, combo.Values.Select(v => v.Value));
				// The combo keeps the 200-point width of the Comment box, compared to three
				// decimals.
				Assert.Equal(fields[0].Bounds.Width, combo.Bounds.Width, 3);
				Assert.Equal(("Helv", 10f), (combo.Font.Name, combo.Font.Size));
			}
		}

		[Fact]
		public void AFlattenedFieldBecomesPageTextAndTheViewerSavesUserEdits()
		{
			var filled = new MemoryStream();
			using (var document = new PdfLoadedDocument(FormPdf()))
			{
				var comment = (PdfLoadedTextBoxField)document.Form.Fields[0];
				comment.Text = "Auto 42";
				// Flatten writes the value into the page content and drops the field when saving.
				comment.Flatten = true;
				document.Save(filled);
			}
			filled.Position = 0;
			// PdfSharp reopens the saved file so the page content can be read directly.
			using (var written = PdfSharp.Pdf.IO.PdfReader.Open(filled, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import))
			{
				// Contents entries may be references; they are resolved to dictionaries, and their
				// decoded streams are joined as Latin-1 text.
				var content = string.Concat(written.Pages[0].Contents.Elements.Select(e => e is PdfSharp.Pdf.Advanced.PdfReference r ? r.Value : e)
					.OfType<PdfDictionary>().Select(c => Encoding.Latin1.GetString(c.Stream.UnfilteredValue)));
				// The text-showing operator with the flattened value.
				Assert.Contains("(Auto 42) Tj", content);
			}

			filled.Position = 0;
			var viewer = new SfPdfViewer();
			var loaded = 0;
			FormFieldValueChangedEventArgs change = null;
			viewer.DocumentLoaded += (s, e) => loaded++;
			viewer.FormFieldValueChanged += (s, e) => change = e;
			// Setting the input stream loads the document, and DocumentLoaded must have fired once
			// by the next line.
			viewer.InputFileStream = filled;

			Assert.Equal(1, loaded);
			// Comment was flattened away, so setting it fails; Status is still a field.
			Assert.False(viewer.SetFormFieldValue("Comment", "typed"));
			Assert.True(viewer.SetFormFieldValue("Status", "Closed"));
			// The change event reports the field's empty old value and the new one.
			Assert.Equal(("Status", "", "Closed"), (change.FormFieldName, change.OldValue, change.NewValue));

			using (var saved = new PdfLoadedDocument(viewer.SaveDocument()))
			{
				// Only Status remains a field, and the viewer's saved output holds the typed
				// value.
				var status = Assert.IsType<PdfLoadedTextBoxField>(Assert.Single(saved.Form.Fields.Cast<PdfField>()));
				Assert.Equal("Closed", status.Text);
			}
			// Releases the document held by the viewer.
			viewer.Unload();
		}
	}
}
