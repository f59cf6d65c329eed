/*
 * Shows a small "Download PDF" popup with two toggles for a single task and hands the choices to
 * subscribers of PrintSettingsSelected when Download is pressed. Unlike a bound form, the toggles
 * push their new values into one PrintTaskSettings instance through ValueChanged handlers, and
 * that same instance is passed on each click.
 */
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.Extensions;
using Common.Utilities;
using Common.Views;
using Field.Utilities;
using System;
using System.Collections.Generic;

namespace Field.Views.Popups
{
    public class PrintTaskPopupPage : TablePopupPage
    {
        /// <summary>
        /// Subscribers receive the page's own PrintTaskSettings object, not a snapshot, so later
        /// toggle changes show up in it too.
        /// </summary>
        public EventHandler<PrintTaskSettings> PrintSettingsSelected;

        /// <summary>
        /// Both fields start false and change only when an entry raises ValueChanged.
        /// </summary>
        private readonly PrintTaskSettings PrintSettings = new PrintTaskSettings();

        public PrintTaskPopupPage() : base()
        {
            // Sets the popup's height through the base page's HeightPercent property.
            HeightPercent = 60;

            SetHeaderTemplate(FieldUtilities.GetTitleHeaderTemplate(L.T("Download PDF")));
            // The form is built in the constructor, so the entries and their handlers exist as
            // soon as the page does.
            SetListItems();
        }

        protected override List<FormSection> GetListItems()
        {
            var largeImagesEntry = new BoolFormEntry
            {
                Label = L.T("Large images")
            };
            var includeAttachmentsEntry = new BoolFormEntry
            {
                Label = L.T("Include attachments")
            };

            var formSections = new List<FormSection>
            {
                new FormSection()
                {
                    Children = new List<FormEntry>
                    {
                        largeImagesEntry,
                        includeAttachmentsEntry
                    }
                },
                new FormSection()
                {
                    Children = new List<FormEntry>
                    {
                        new ButtonFormEntry()
                        {
                            Value = L.T("Download"),
                            TextColor = CalbedexColors.CalbedexGreen,
                            Clicked = PrintButtonClicked
                        }
                    }
                }
            };

            // The handlers are attached after the entries exist; each one copies its entry's new
            // value into the matching PrintSettings field.
            largeImagesEntry.ValueChanged += LargeImagesEntry_ValueChanged;
            includeAttachmentsEntry.ValueChanged += IncludeAttachmentsEntry_ValueChanged;

            return formSections;
        }

        void LargeImagesEntry_ValueChanged(object sender, bool value)
        {
            PrintSettings.ExtraLargeImages = value;
        }

        void IncludeAttachmentsEntry_ValueChanged(object sender, bool value)
        {
            PrintSettings.IncludeAttachments = value;
        }

        void PrintButtonClicked()
        {
            PrintSettingsSelected?.Invoke(this, PrintSettings);
        }
    }

    /// <summary>
    /// A plain pair of flags filled in by PrintTaskPopupPage and read by the code that produces the
    /// task PDF.
    /// </summary>
    public class PrintTaskSettings
    {
        public bool IncludeAttachments;
        public bool ExtraLargeImages;
    }
}
