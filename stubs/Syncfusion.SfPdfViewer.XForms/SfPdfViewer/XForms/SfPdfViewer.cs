// Stands in for Syncfusion.SfPdfViewer.XForms' SfPdfViewer: loads the PDF given as InputFileStream (raising
// DocumentLoaded), keeps its form fields editable (SetFormFieldValue is what the platform does when the user
// types into a field, raising FormFieldValueChanged) and gives the document with those values from
// SaveDocument. There is no drawing on this machine.
using System;
using System.Diagnostics;
using System.IO;
using Syncfusion.Pdf.Parsing;
using Xamarin.Forms;

namespace Syncfusion.SfPdfViewer.XForms
{
    public class SfPdfViewer : View
    {
        private PdfLoadedDocument _document;

        public event EventHandler DocumentLoaded;
        public event EventHandler<FormFieldValueChangedEventArgs> FormFieldValueChanged;

        public static readonly BindableProperty InputFileStreamProperty = BindableProperty.Create(nameof(InputFileStream), typeof(Stream), typeof(SfPdfViewer), null,
            propertyChanged: (bindable, oldValue, newValue) => ((SfPdfViewer)bindable).LoadDocument((Stream)newValue));
        public Stream InputFileStream
        {
            get => (Stream)GetValue(InputFileStreamProperty);
            set => SetValue(InputFileStreamProperty, value);
        }

        /// <summary>
        /// PreserveSignaturePadOrientation and the bindable properties after it, down to
        /// MaximumZoomPercentage, only store their values, and so do Toolbar and
        /// TextSelectionSettings. No code here reads them, so setting them changes nothing. The
        /// library's viewer applies them to what it displays, for example the toolbar, zoom limits,
        /// text search and selection, and page layout.
        /// </summary>
        public static readonly BindableProperty PreserveSignaturePadOrientationProperty = BindableProperty.Create(nameof(PreserveSignaturePadOrientation), typeof(bool), typeof(SfPdfViewer), false);
        public bool PreserveSignaturePadOrientation
        {
            get => (bool)GetValue(PreserveSignaturePadOrientationProperty);
            set => SetValue(PreserveSignaturePadOrientationProperty, value);
        }

        public static readonly BindableProperty BookmarkPaneVisibleProperty = BindableProperty.Create(nameof(BookmarkPaneVisible), typeof(bool), typeof(SfPdfViewer), false);
        public bool BookmarkPaneVisible
        {
            get => (bool)GetValue(BookmarkPaneVisibleProperty);
            set => SetValue(BookmarkPaneVisibleProperty, value);
        }

        public static readonly BindableProperty IsTextSearchEnabledProperty = BindableProperty.Create(nameof(IsTextSearchEnabled), typeof(bool), typeof(SfPdfViewer), true);
        public bool IsTextSearchEnabled
        {
            get => (bool)GetValue(IsTextSearchEnabledProperty);
            set => SetValue(IsTextSearchEnabledProperty, value);
        }

        public static readonly BindableProperty IsTextSelectionEnabledProperty = BindableProperty.Create(nameof(IsTextSelectionEnabled), typeof(bool), typeof(SfPdfViewer), true);
        public bool IsTextSelectionEnabled
        {
            get => (bool)GetValue(IsTextSelectionEnabledProperty);
            set => SetValue(IsTextSelectionEnabledProperty, value);
        }

        public static readonly BindableProperty EnableScrollHeadProperty = BindableProperty.Create(nameof(EnableScrollHead), typeof(bool), typeof(SfPdfViewer), true);
        public bool EnableScrollHead
        {
            get => (bool)GetValue(EnableScrollHeadProperty);
            set => SetValue(EnableScrollHeadProperty, value);
        }

        public static readonly BindableProperty AnnotationModeProperty = BindableProperty.Create(nameof(AnnotationMode), typeof(AnnotationMode), typeof(SfPdfViewer), AnnotationMode.None);
        public AnnotationMode AnnotationMode
        {
            get => (AnnotationMode)GetValue(AnnotationModeProperty);
            set => SetValue(AnnotationModeProperty, value);
        }

        public static readonly BindableProperty PageViewModeProperty = BindableProperty.Create(nameof(PageViewMode), typeof(PageViewMode), typeof(SfPdfViewer), PageViewMode.Continuous);
        public PageViewMode PageViewMode
        {
            get => (PageViewMode)GetValue(PageViewModeProperty);
            set => SetValue(PageViewModeProperty, value);
        }

        public static readonly BindableProperty MaximumZoomPercentageProperty = BindableProperty.Create(nameof(MaximumZoomPercentage), typeof(int), typeof(SfPdfViewer), 400);
        public int MaximumZoomPercentage
        {
            get => (int)GetValue(MaximumZoomPercentageProperty);
            set => SetValue(MaximumZoomPercentageProperty, value);
        }

        public Toolbar Toolbar { get; set; } = new Toolbar();

        public TextSelectionSettings TextSelectionSettings { get; set; } = new TextSelectionSettings();

        public int PageCount => _document?.Pages.Length ?? 0;

        public bool IsDocumentLoaded => _document != null;

        /// <summary>
        /// What the platform does when the user changes a form field: the field takes the value and
        /// FormFieldValueChanged reports the old and the new value. False when no field has that name.
        /// </summary>
        public bool SetFormFieldValue(string formFieldName, string value)
        {
            var field = _document?.Form.Fields[formFieldName];
            string oldValue;
            switch (field)
            {
                case PdfLoadedTextBoxField text:
                    oldValue = text.Text;
                    text.Text = value;
                    break;
                case PdfLoadedComboBoxField combo:
                    oldValue = combo.SelectedValue;
                    combo.SelectedValue = value;
                    break;
                default:
                    return false;
            }
            FormFieldValueChanged?.Invoke(this, new FormFieldValueChangedEventArgs(formFieldName, oldValue, value));
            return true;
        }

        /// <summary>The shown document with the values the user entered, as a new stream at position 0.</summary>
        public Stream SaveDocument()
        {
            if (_document == null)
                return null;
            var stream = new MemoryStream();
            _document.Save(stream);
            stream.Position = 0;
            return stream;
        }

        public void Unload()
        {
            _document?.Dispose();
            _document = null;
        }

        private void LoadDocument(Stream stream)
        {
            Unload();
            if (stream == null)
                return;
            try
            {
                _document = new PdfLoadedDocument(stream);
            }
            catch (Exception e)
            {
                Debug.WriteLine("SfPdfViewer: the document could not be loaded: " + e.Message);
                return;
            }
            DocumentLoaded?.Invoke(this, EventArgs.Empty);
        }
    }
}
