/*
 * Shows an activity's base data as a read-only details page. The constructor loads the XAML
 * layout, sets a localized title, and passes the data to SetListData. SetListData builds one form
 * section of six label/value rows through GetListItems, then hands the rows to MyFormView on the
 * main thread.
 */
using System;
using System.Collections.Generic;
using xForms = Xamarin.Forms;
using Common.Utilities;
using Common.Controls;
using Common.Extensions;
using Common.Controls.Form;
using System.Timers;
using Xamarin.Essentials;
using Field.Service;

namespace Field.Views
{
    [xForms.Xaml.XamlCompilation(xForms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ActivityBaseDataPage : ExtendedContentPage
    {
        public ActivityBaseDataPage(APP_ActivityBaseData baseData)
        {
            // Must run before SetListData, because it creates MyFormView from the XAML.
            InitializeComponent();
            
            this.Title = L.T("Details");

            SetListData(baseData);
        }
        /// <summary>
        /// The rows are built on the calling thread; only the assignment to MyFormView is queued to
        /// the main thread, because the view must be updated from the UI thread.
        /// </summary>
        private void SetListData(APP_ActivityBaseData baseData)
        {
            var tableItems = GetListItems(baseData);

            MainThread.BeginInvokeOnMainThread((Action)(() =>
            {

                if (tableItems != null)
                {
                    MyFormView.Items = tableItems;
                }
            }));
        }

        protected List<FormSection> GetListItems(APP_ActivityBaseData baseData)
        {
            // A null baseData gives an empty list, so the form shows no rows instead of failing.
            if (baseData == null) return new List<FormSection>();
            
            var sections = new FormSection
            {
                Children = new List<FormEntry>
                {
                    new NavigateFormEntry {
                        // Each row has no accessory. The state row shows "Deactivated" only for
                        // Draft; every other condition shows "Activated".
                        CellAccessory = AccessoryType.None,
                        Label = L.T("Condition(state)"),
                        Value = baseData.Condition == ActivityConditionEnum.Draft ? 
                                L.T("Deactivated") : L.T("Activated")
                    },
                    new NavigateFormEntry {
                        CellAccessory = AccessoryType.None,
                        Label = L.T("Zone"),
                        Value = baseData.ZoneName,
                    },
                    new NavigateFormEntry {
                        CellAccessory = AccessoryType.None,
                        Label = L.T("Level"),
                        Value = baseData.Floor
                    },
                    new NavigateFormEntry {
                        CellAccessory = AccessoryType.None,
                        Label = L.T("Activity type"),
                        Value = baseData.ActivityType
                    },
                    new NavigateFormEntry {
                        CellAccessory = AccessoryType.None,
                        Label = L.T("Work package"),
                        Value = baseData.WorkPackage
                    },
                    new NavigateFormEntry {
                        CellAccessory = AccessoryType.None,
                        Label = L.T("Workflow"),
                        Value = baseData.Workflow
                    },
                }
            };

            // The six rows are returned as a list holding one section, which is the shape
            // MyFormView.Items expects.
            return new List<FormSection>
            {
                sections
            };
        }
    }
}
