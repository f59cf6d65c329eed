/*
 * Shows the activities of one zone as a list beneath a 3D model view. The constructor wires
 * view-model and layout events, then loads the activity overview on a background task. When that
 * finishes, the list data is set and the 3D view is added to the page grid on the main thread. The
 * view's readiness callback starts the free viewer handler, whose model and download events ask
 * the view model to load the 3D viewer. Once the building has loaded, the scene, camera and an
 * element filter are applied to the view, and resizing keeps 275 units of height for the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BimServer.Rendering;
using Common.Controls;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;
using Field.Caching;
using Field.Utilities;
using Field.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Common.BimEngine;
using static Common.BimEngine.Loader;
using Calbedex.Common;
using MiraTro.Shared;

namespace Field.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Activity3DOverviewPage
    {
        private FreeViewerHandler FreeViewerHandler;
        private readonly Activity3DOverviewViewModel ViewModel;
        /// <summary>
        /// Stays null until AddCubeView runs after the activity overview has loaded, so code
        /// reached earlier cannot use it.
        /// </summary>
        private ThreeDView CubeView = null;
        /// <summary>
        /// Created lazily by CreateElementFilter against the engine of CubeView, then reused for
        /// every later filter call.
        /// </summary>
        private ElementFilter ElementFilter = null;

        /// <summary>
        /// Looked up by the index of the selected list row, so the order here must match the order
        /// of rows in the list.
        /// </summary>
        List<string> FilterNames = new List<string>
        {
            "ACT1_FLoor",
            "ACT2_Inner walls",
            "ACT3_MEP",
            "ACT4_Ceiling", "ACT5_Lights"
        };

        public Activity3DOverviewPage(int zoneID)
        {
            // Make binding context
            ViewModel = new Activity3DOverviewViewModel(zoneID);
            // Set before InitializeComponent so the bindings declared in XAML resolve against the
            // view model as they are created.
            BindingContext = ViewModel;

            InitializeComponent();

            ViewModel.BuildingLoaded += ViewModel_BuildingLoaded;
            ViewModel.FailedLoadingBuilding += ViewModel_FailedLoadingBuilding;

            PageGrid.SizeChanged += PageGrid_SizeChanged;
            
            SetupFreeViewerHandler(); // Set up free viewer handler
            // Must follow SetupFreeViewerHandler, which creates the handler this assignment writes
            // to.
            FreeViewerHandler.Selection = ViewModel.Selection;

            LoadRemoteData();
        }
        
        private void LoadRemoteData()
        {
            // Load activites in zone
            Task.Run(async () =>
            {
                // Awaited on a thread-pool thread so the constructor returns without waiting for
                // the remote load.
                await ViewModel.LoadActivityOverview();
                
                // Filling the list and adding a child to the grid touch UI elements, so both are
                // marshalled back to the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Call set list data to fill in table view
                    ViewModel.SetListData();
                    
                    AddCubeView();
                });
            });
        }

        private void AddCubeView()
        {
            // 3D View
            CubeView = new ThreeDView(UpdateLayout);
            // The view's engine later calls UpdateLayout, which places it in the grid row reserved
            // for the cube.
            PageGrid.Children.Add(CubeView);
        }

        private void ActivitiesListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Filter 3d view to only show relevant information

            if (e.SelectedItemIndex != -1 && e.SelectedItemIndex < FilterNames.Count)
            {
                // The guard above ignores the -1 that is raised when the selection is cleared, and
                // any row past the end of FilterNames.
                var filtname = FilterNames[e.SelectedItemIndex];

                BIMProxy.ViewElementFilter filt = null;
                if (filt == null)
                {
                    return;
                }

                var filtd = ElementFilter.GetFilterDescriptorForZone(new[]
                {
                    new List<Double2>
                    {
                        new Double2(-0.688, -49.745),
                        new Double2(-0.688, -46.737),
                        new Double2(-3.312, -46.737),
                        new Double2(-3.312, -49.745)
                    }
                }, -0.5, 3.8, ElementFilter.FilterKind.FolderZ, ElementFilter.ContourCriteria.AnchorDefinesLocation);

                var filts = new List<System.Xml.Linq.XElement>();
                filts.Add(filtd);
                ElementFilter.ApplyFilter(ViewModel.FreeModelData.ElementsDirName, 
                    ViewModel.FreeModelData.MaxID, 
                    ProjectCache.Instance.Bim.Site.ElementIDProperty, 
                    null, 
                    filt.ID, 
                    filt.Revision, 
                    filt.Descriptor, filts);
                
                CubeView.RequestRefresh();
            }

            // Clearing the selection lets the same row be tapped again, and it raises this handler
            // with index -1, which the guard skips.
            ActivitiesListView.SelectedItem = null;
        }

        private void UpdateLayout(bool engineReady)
        {
            // The engine reports false while it is not ready, and nothing is started until it
            // reports true.
            if (!engineReady)
                return;

            // Start freeviewer
            FreeViewerHandler.Start();
            
            Device.BeginInvokeOnMainThread(() =>
            {
                // Sets cube in row 0 so that it can match the size of the table (which is row 1)
                Grid.SetRow(CubeView, 0);
                Grid.SetColumn(CubeView, 0);
            });
        }

        private void ViewModel_BuildingLoaded(object sender, EventArgs e)
        {
            // Relies on AddCubeView having already created CubeView, so the building must load
            // after the activity overview has been shown.
            CubeView.SetScene(ViewModel.FreeModelData);
            CubeView.FreeMode = true;
            CubeView.SetPosition(new Double3(2.379, 1.898, -52.307));
            CubeView.CameraDirection = new Double3(-.5,0,0.5);
            // Applies the stored view filter first, so that ElementFilter exists for the zone
            // filter built just below.
            CreateElementFilter(ViewModel.ViewFilterID);

            var filtd = ElementFilter.GetFilterDescriptorForZone(new[]
            {
                new List<Double2>
                {
                    new Double2(-0.688, -49.745),
                    new Double2(-0.688, -46.737),
                    new Double2(-3.312, -46.737),
                    new Double2(-3.312, -49.745)
                }
            }, -0.5, 3.8, ElementFilter.FilterKind.FolderZ, ElementFilter.ContourCriteria.AnchorDefinesLocation);

            var filts = new List<System.Xml.Linq.XElement>();
            filts.Add(filtd);
            // The single zone descriptor is wrapped in a list because ApplyFilter takes a list of
            // XML descriptors; the site base filter is passed with no filter ID or revision and an
            // empty descriptor.
            ElementFilter.ApplyFilter(ViewModel.FreeModelData.ElementsDirName, 
                ViewModel.FreeModelData.MaxID, 
                ProjectCache.Instance.Bim.Site.ElementIDProperty, 
                ViewModel.FreeModelData.SiteBaseFilter, 
                null, 
                null, 
                "", filts);
            
            CubeView.RequestRefresh();
        }
        
        private void ViewModel_FailedLoadingBuilding(object sender, EventArgs e)
        {
        }

        private void CreateElementFilter(int filterid)
        {
            // Returns without filtering when there is no view or no loaded model, leaving
            // ElementFilter unchanged.
            if (CubeView == null || ViewModel.FreeModelData == null)
            {
                return;
            }
            
            if (ElementFilter == null)
            {
                ElementFilter = new ElementFilter(CubeView.engine);
            }

            // Apply the element filter for specific elements set in the 3dview
            ElementFilter.ApplyFilter(true, filterid, ViewModel.FreeModelData, ProjectCache.Instance.Bim.Site.ElementIDProperty, null);
            
            // Refresh the view
            CubeView.RequestRefresh();
        }
        
        private void SetupFreeViewerHandler()
        {
            FreeViewerHandler = new FreeViewerHandler
            {
                Page = this
            };

            // ModelReady and DownloadSucceeded both end in the same call, so a model is loaded
            // into the viewer whether it was already present or had just been downloaded.
            FreeViewerHandler.ModelReady += (sender, args) =>
            {
                ViewModel.LoadThreeDViewer(true);
            };
            FreeViewerHandler.DownloadClosed += (sender, args) =>
            {
                return;
            };
            FreeViewerHandler.DownloadSucceeded += (sender, args) =>
            {
                // Load 3d view
                ViewModel.LoadThreeDViewer(true);
            };
            FreeViewerHandler.DownloadDeclined += (sender, args) =>
            {
                return;
            };
            FreeViewerHandler.WillUpdateModel += (sender, args) =>
            {
                // While a model is being updated, an empty scene with no nodes and BuildingID -1
                // replaces the current one, so the old building is not drawn; nothing happens if
                // no model has been loaded yet.
                if (ViewModel.FreeModelData != null)
                {
                    // Remove old scene
                    var dummy = new LoadedModelData(){ Nodes = new List<SlimNode>(), BuildingID = -1 };
                    CubeView.SetScene(dummy);
                }
            };
        }

        /// <summary>
        /// For example, a grid 800 units high gives row 0 a height of 525; a grid 200 high gives
        /// max(0, -75) = 0, leaving all the space to the list.
        /// </summary>
        private void PageGrid_SizeChanged(object sender, EventArgs e)
        {
            // Row 0 has the cube, the remaining 275 units are left for the list
            if (PageGrid.Height > 0)
                PageGrid.RowDefinitions[0].Height = Math.Max(0, PageGrid.Height - 275);
        }

        protected override void DisposePage()
        {
            base.DisposePage();
            // The null check covers a page that is disposed before the activity overview finished
            // loading and the view was added.
            CubeView?.Dispose();

            // Detaches the handlers attached in the constructor, so the view model and the grid no
            // longer call into the disposed page.
            ViewModel.BuildingLoaded -= ViewModel_BuildingLoaded;
            ViewModel.FailedLoadingBuilding -= ViewModel_FailedLoadingBuilding;

            PageGrid.SizeChanged -= PageGrid_SizeChanged;
        }
    }
}
