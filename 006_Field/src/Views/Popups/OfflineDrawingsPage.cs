/*
 * Lets the user choose which buildings and areas to take offline and whether to include offline
 * 3D, then reports that choice when the page goes away. The constructor wires the view model's
 * BuildingDataReady event to SetListItems, which rebuilds the table from GetListItems. Each
 * checkbox toggle is passed to the view model's Update. OnDisappearing raises BuildingsSelected
 * with the view model's current selection and 3D flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.Utilities;
using Common.Views;
using System.ComponentModel;
using Common;
using Field.Utilities.ExtensionMethods;
using Field.ViewModels.Popups;
using Field.Models;
using Field.DesignAbstractions;
using Xamarin.Forms;

namespace Field.Views.Popups
{
    class OfflineDrawingsPage : TablePage
    {
        OfflineDrawingsViewModel ViewModel;
        public event EventHandler<DrawingResult> BuildingsSelected;

        public OfflineDrawingsPage(List<BuildingData> selectedBuildings, bool offline3D)
        {
            ViewModel = new OfflineDrawingsViewModel(selectedBuildings, offline3D);
            BindingContext = ViewModel;

            // The rows are rebuilt once the view model reports that its building data is ready;
            // DisposePage removes this handler.
            ViewModel.BuildingDataReady += ViewModel_BuildingDataReady;
        }

        protected override List<FormSection> GetListItems()
        {
            var sections = new List<FormSection>();

            var constructionSection = new FormSection() { Title = L.T("Buildings") };
            var terrain = new FormSection() { Title = L.T("Areas") };

            // A null result from GetBuildings is treated as an empty list, so the table then holds
            // only the 3D section.
            foreach (var item in ViewModel.GetBuildings() ?? new List<BuildingData>())
            {
                var entry = new BoolFormEntry()
                {
                    Label = item.Building.Name,
                    Value = ViewModel.ItemIsSelected(item),
                    DataObject = item,
                    Image = item.Building.GetIcon(),
                    ImageTintColor = item.Building.GetIconTint()
                };
                entry.ValueChanged += BoolFormEntry_ValueChanged;
                // Construction-type buildings go under Buildings and all other buildings under
                // Areas; an empty section is left out below.
                if (item.Building.IsConstructionTypeBuilding())
                {
                    constructionSection.Children.Add(entry);
                }
                else
                {
                    terrain.Children.Add(entry);
                }
            }

            // This section is always added last. Its checkbox is bound to Offline3DSelected rather
            // than wired to BoolFormEntry_ValueChanged.
            var section3D = new FormSection(ViewModel, "Show3DSection")
            {
                Children = new List<FormEntry>()
                {
                    new BoolFormEntry(ViewModel, "Offline3DSelected") { Label = L.T("Offline 3D") }
                }
            };

            if (constructionSection.Children.Any())
            {
                sections.Add(constructionSection);
            }

            if (terrain.Children.Any())
            {
                sections.Add(terrain);
            }

            sections.Add(section3D);

            return sections;
        }

        private void BoolFormEntry_ValueChanged(object sender, bool boolValue)
        {
            // This cast relies on each building entry carrying its BuildingData as DataObject, as
            // set in GetListItems.
            var entry = (BuildingData)((FormEntry)sender).DataObject;

            ViewModel.Update(entry, boolValue);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Raised each time the page disappears, with whatever the view model holds at that
            // moment.
            BuildingsSelected?.Invoke(this, new DrawingResult() 
            { 
                Buildings = ViewModel.SelectedBuildings, 
                Offline3D = ViewModel.Offline3DSelected 
            });
        }

        private void ViewModel_BuildingDataReady(object sender, EventArgs e)
        {
            SetListItems();
        }

        protected override void DisposePage()
        {
            base.DisposePage();
            ViewModel.BuildingDataReady -= ViewModel_BuildingDataReady;
        }
    }

    /// <summary>
    /// Payload of BuildingsSelected: the chosen buildings and the offline 3D flag.
    /// </summary>
    public class DrawingResult
    {
        public List<BuildingData> Buildings;
        public bool Offline3D;
    }
}
