// Stands in for Syncfusion.SfPdfViewer.XForms' FormFieldValueChangedEventArgs: a form field the user changed.
using System;

namespace Syncfusion.SfPdfViewer.XForms
{
    public class FormFieldValueChangedEventArgs : EventArgs
    {
        public FormFieldValueChangedEventArgs(string formFieldName, object oldValue, object newValue)
        {
            FormFieldName = formFieldName;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public string FormFieldName { get; }
        public object OldValue { get; }
        public object NewValue { get; }
    }
}
