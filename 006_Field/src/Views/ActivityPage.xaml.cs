/*
 * Shows one activity through an ActivityViewModel: it lays out the activity's files in a grid and
 * opens detail, chat and drawing pages when the user taps. The constructor subscribes to
 * view-model events and to two outbox singletons, and DisposePage removes exactly those handlers,
 * so the two lists must stay paired. Each chat page opened here gets three handlers before it is
 * pushed and loses them when it raises Popped. Text and attachments the user has not yet sent flow
 * back into the view model, so the next chat page opens with them. Status and roadblock changes
 * are raised again as ActivityChanged for whoever hosts this page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Caching.Synchronization;
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Common.Utilities;
using Common.Views;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Controls;
using Field.Models;
using Field.Service;
using Field.Utilities;
using Field.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Field.Views
{
    public partial class ActivityPage : ExtendedContentPage
    {
        /// <summary>
        /// Raised only by the OK toolbar item, which exists only when the page is built with
        /// isModal set.
        /// </summary>
        public event EventHandler OKClicked;
        /// <summary>
        /// Raised after a status change, passing the view model's sender, and after a chat page
        /// reports changed roadblocks, passing this page.
        /// </summary>
        public event EventHandler ActivityChanged;
        
        private readonly ActivityViewModel ViewModel;
        
        /// <summary>
        /// Last known orientation; OnSizeAllocated compares against it so the attachment grid is
        /// rebuilt only when the orientation flips.
        /// </summary>
        private ScreenOrientation CurrentScreenOrientation;
        
        public ActivityPage ( int activityID, string title = null, bool isModal = false )
        {
            InitializeComponent();

            this.ViewModel = new ActivityViewModel( activityID, title );
            this.SetViewModel( this.ViewModel );
            this.ViewModel.StatusChanged += this.Status_Changed;
            this.ViewModel.AttachmentsChanged += this.ViewModel_AttachmentsChanged;
            // Outbox instances are shared singletons, so these subscriptions keep the page
            // reachable until DisposePage removes them.
            Outbox<ChecklistAction>.Instance.Changed2 += this.Checklist_Changed;
            Outbox<ControlPlanRegistrationAction>.Instance.Changed2 += this.ControlPlan_Changed;

            this.DetailsGrid.AddClickGesture( this.Details_Tapped );

            if ( isModal )
            {
                this.SetToolbarItems( new ExtendedToolbarItem
                {
                    Text = L.T( "OK" ),
                    Order = ToolbarItemOrder.Primary,
                    Priority = 1,
                    Command = new ClickCommand( () => { this.OKClicked?.Invoke( this, EventArgs.Empty ); } )
                } );
            }

            // When width and height are equal, as they are before the first layout, the comparison
            // is false and Portrait is chosen.
            this.CurrentScreenOrientation = this.Width > this.Height ? ScreenOrientation.Landscape : ScreenOrientation.Portrait;
        }

        private async void ControlPlan_Changed( object sender, ActionStateChangedEventArgs<ControlPlanRegistrationAction> e )
        {
            // Reloads only for successful registrations that include at least one control plan
            // item this activity shows; other outbox traffic is ignored.
            if ( e.ActionState == ActionState.Success && this.ViewModel.ControlPlanItems.Any( item => e.Action.GetItemsIDs().Contains( item.ControlPlanItemID ) ) )
            {
                // Refresh activity data
                await this.ViewModel.GetControlPlanItems();
            }
        }

        private async void Checklist_Changed( object sender, ActionStateChangedEventArgs<ChecklistAction> e )
        {
            // Reloads only when a successful checklist action has the same type as one of the
            // shown items' checklist types.
            if ( e.ActionState == ActionState.Success && this.ViewModel.ControlPlanItems.Any( item => item.ChecklistTypeID == e.Action.TypeID ) )
            {
                // Refresh activity data
                await this.ViewModel.GetControlPlanItems();
            }
        }

        /// <summary>
        /// Rebuilds the attachment grid from scratch: it clears children, rows and columns, then
        /// lays out the files left to right in equal star-width columns.
        /// </summary>
        private void UpdateAttachments()
        {
            List<APP_ActivityFile> files = this.ViewModel.ActivityOverviewData?.Files;

            // With no files the method returns before clearing, so whatever the grid showed before
            // stays.
            if ( files == null || !files.Any() )
            {
                return;
            }

            this.AttachmentsGrid.Children.Clear();
            this.AttachmentsGrid.RowDefinitions.Clear();
            this.AttachmentsGrid.ColumnDefinitions.Clear();

            // Three columns on phones and five on other idioms.
            int numberOfCols = Device.Idiom == TargetIdiom.Phone ? 3 : 5;

            // Setup columns width
            for ( int i = 0; i < numberOfCols; i++ )
            {
                this.AttachmentsGrid.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 1, GridUnitType.Star ) } );
            }

            // Example width: a 360-wide device with 20 of grid padding and 10 of card padding
            // gives (360 - 20 - 10) / 3 = 110 per image on a phone.
            int col = 0;
            int row = 0;

            // To make sure the column widths are all the same and not changing depending on the thumbnail we should calculate the width of the images
            double imageWidth = ( DependencyServiceFactory.AppUtils.GetDeviceDimensions().Width - this.AttachmentsGrid.Padding.HorizontalThickness - this.AttachmentCardView.Padding.HorizontalThickness ) / numberOfCols;

            foreach ( APP_ActivityFile file in files )
            {
                // A row definition is added whenever col reaches a multiple of the column count,
                // and row is incremented after that. With 3 columns and 7 files, definitions are
                // added at col 0, 3 and 6, and the files go to rows 1, 1, 1, 2, 2, 2, 3 and
                // columns 0, 1, 2, 0, 1, 2, 0.
                if ( col % numberOfCols == 0 )
                {
                    this.AttachmentsGrid.RowDefinitions.Add( new RowDefinition { Height = new GridLength( 1, GridUnitType.Auto ) } );
                    row++;
                }

                // Each view gets the same computed width, so column sizes do not depend on
                // thumbnail sizes.
                var attachmentView = new ActivityAttachmentView( file, imageWidth );

                this.AttachmentsGrid.Children.Add( attachmentView, col % numberOfCols, row );

                col++;
            }
        }

        /// <summary>
        /// Needs ActivityOverviewData to be loaded; it is dereferenced without a null check.
        /// </summary>
        private async void Details_Tapped( VisualElement v )
        {
            var activityBaseDataPage = new ActivityBaseDataPage( this.ViewModel.ActivityOverviewData.BaseData );
            await this.Navigation.PushAsyncFixed( activityBaseDataPage );
        }

        /// <summary>
        /// All four chat-opening handlers wire the same three handlers and pass the saved unsent
        /// text and attachments. Only the ChatMode or the roadblock target differs. The unread
        /// count is cleared once the push completes.
        /// </summary>
        private async void LogsAndMessages_Clicked( object sender, EventArgs args )
        {
            var activityChatPage = new ActivityChatPage( this.ViewModel.ActivityID, this.ViewModel.UnsentText, this.ViewModel.UnsentAttachments );
            activityChatPage.RoadblocksChanged += this.ActivityChatPage_RoadblocksChanged;
            activityChatPage.UnsentTextChanged += this.ActivityChatPage_UnsentTextChanged;
            activityChatPage.Popped += this.ActivityChatPage_Popped;

            await this.Navigation.PushAsyncFixed( activityChatPage );
            this.ViewModel.NumberOfUnreadMessages = 0;
        }

        private async void AddRoadblock_Clicked( object sender, EventArgs e )
        {
            var activityChatPage = new ActivityChatPage( this.ViewModel.ActivityID, this.ViewModel.UnsentText, this.ViewModel.UnsentAttachments, ChatMode.NewRoadblock );
            activityChatPage.RoadblocksChanged += this.ActivityChatPage_RoadblocksChanged;
            activityChatPage.UnsentTextChanged += this.ActivityChatPage_UnsentTextChanged;
            activityChatPage.Popped += this.ActivityChatPage_Popped;

            await this.Navigation.PushAsyncFixed( activityChatPage );
            this.ViewModel.NumberOfUnreadMessages = 0;
        }

        private async void NewMessage_Clicked( object sender, EventArgs e )
        {
            var activityChatPage = new ActivityChatPage( this.ViewModel.ActivityID, this.ViewModel.UnsentText, this.ViewModel.UnsentAttachments, ChatMode.NewComment );
            activityChatPage.RoadblocksChanged += this.ActivityChatPage_RoadblocksChanged;
            activityChatPage.UnsentTextChanged += this.ActivityChatPage_UnsentTextChanged;
            activityChatPage.Popped += this.ActivityChatPage_Popped;

            await this.Navigation.PushAsyncFixed( activityChatPage );
            this.ViewModel.NumberOfUnreadMessages = 0;
        }

        private async void RoadblockItem_OnItemSelected( object sender, EventArgs e )
        {
            // The tapped cell's BindingContext is the roadblock item; its ProjectLevelID and ID
            // open the chat on that roadblock.
            APP_ActivityRoadBlockItem item = (APP_ActivityRoadBlockItem)( (BindableObject)sender ).BindingContext;

            var activityChatPage = new ActivityChatPage( this.ViewModel.ActivityID, item.ProjectLevelID, item.ID, this.ViewModel.UnsentText, this.ViewModel.UnsentAttachments );
            activityChatPage.RoadblocksChanged += this.ActivityChatPage_RoadblocksChanged;
            activityChatPage.UnsentTextChanged += this.ActivityChatPage_UnsentTextChanged;
            activityChatPage.Popped += this.ActivityChatPage_Popped;

            await this.Navigation.PushAsyncFixed( activityChatPage );
            this.ViewModel.NumberOfUnreadMessages = 0;
        }

        /// <summary>
        /// Removes the handlers attached when the chat page was opened, so a popped chat page keeps
        /// no references back to this page.
        /// </summary>
        private void ActivityChatPage_Popped( object sender, EventArgs e )
        {
            var activityChatPage = (ActivityChatPage)sender;
            activityChatPage.RoadblocksChanged -= this.ActivityChatPage_RoadblocksChanged;
            activityChatPage.UnsentTextChanged -= this.ActivityChatPage_UnsentTextChanged;
            activityChatPage.Popped -= this.ActivityChatPage_Popped;
        }

        private async void ActivityChatPage_RoadblocksChanged( object sender, EventArgs e )
        {
            // Hosts are notified before the reload finishes; the view model then reloads the
            // activity so the roadblock list matches.
            this.ActivityChanged?.Invoke( this, e );
            await this.ViewModel.RefreshActivityData();
        }

        /// <summary>
        /// Stores the draft so the next chat page opened from here starts with it.
        /// </summary>
        private void ActivityChatPage_UnsentTextChanged( object sender, ActivityChatPage.UnsentTextEventArgs e )
        {
            this.ViewModel.UnsentText = e.UnsentText;
            this.ViewModel.UnsentAttachments = e.UnsentAttachments;
        }

        private async void StatusButton_Clicked( object sender, EventArgs e )
        {
            // Changing status needs a connection; offline, the user only sees an alert and nothing
            // changes.
            if ( !DependencyServiceFactory.AppUtils.IsInternetAvailable() )
            {
                await this.DisplayAlert( L.T( "Make sure you have an internet connection and try again." ), null, L.T( "OK" ) );
            }
            else
            {
                bool shouldChangeStatus = false;
                // Only Started and Finished ask for confirmation. Any other NextStatus leaves
                // shouldChangeStatus false, so SetStatus is not called.
                if ( this.ViewModel.NextStatus == ActivityStatusEnum.Started )
                {
                    shouldChangeStatus = await this.DisplayAlert( L.T( "Are you sure you want to start this activity?" ), null, L.T( "Start (singular)", "Start" ), L.T( "Cancel" ) );
                }
                else if ( this.ViewModel.NextStatus == ActivityStatusEnum.Finished )
                {
                    shouldChangeStatus = await this.DisplayAlert( L.T( "Are you sure you want to finish this activity?" ), null, L.T( "Finish" ), L.T( "Cancel" ) );
                }
                if ( shouldChangeStatus )
                {
                    await this.ViewModel.SetStatus();
                }
            }
        }

        private void ActivityOverviewControlPlanItem_OnItemSelected( object sender, EventArgs e )
        {
            // The tapped cell's BindingContext is the activity's control plan item. The drawing
            // opens at the activity's location.
            var ctrlPlanItem = (APP_ActivityControlPlanItem)( (BindableObject)sender ).BindingContext;
            var location = ViewModel.Location;
            BimSelection selection = BimSelection.From( location.Location2 );

            // A zoom corner is set only when both of its coordinates are present.
            if ( location.ZoomBoundingBoxMinX != null && location.ZoomBoundingBoxMinY != null )
            {
                selection.ZoomBoundingBoxMin = new RalsaRo.Geometry2D.Double2( location.ZoomBoundingBoxMinX.Value, location.ZoomBoundingBoxMinY.Value );
            }

            if ( location.ZoomBoundingBoxMaxX != null && location.ZoomBoundingBoxMaxY != null )
            {
                selection.ZoomBoundingBoxMax = new RalsaRo.Geometry2D.Double2( location.ZoomBoundingBoxMaxX.Value, location.ZoomBoundingBoxMaxY.Value );
            }

            ( APP_ControlPlan controlPlan, _, _, APP_ControlPlanItem controlPlanItem ) = ProjectCache.Instance.ControlPlanConfiguration.GetControlPlanInformationFromItem( ctrlPlanItem.ControlPlanItemID );

            // When the item's template is not in the cached configuration, the user is alerted.
            // The configuration is then fetched remotely, ignoring the cooldown, so a later tap
            // can find the template.
            if ( controlPlanItem == null )
            {
                DisplayAlert( L.T( "Associated test plan template is not available" ), L.T( "Please try again later." ), L.T( "OK" ) );
                ProjectCache.Instance.ControlPlanConfiguration.Update( loadFromCache: false, remote: true, overrideCooldown: true );
            }
            else
            {
                // The filter shows registrations for this one item, and only in the activity's own
                // zone.
                var registrationFilter = new ControlPlanRegistrationFilter( controlPlan ) { ItemIDs = ctrlPlanItem.ControlPlanItemID.LYield(), Zones = this.ViewModel.ZoneName.LYield(), ZoneSelectionType = FilterSelectionType.ShowSelectedItems };

                var drawingPage = new DrawingPage( registrationFilter, selection, Mode.ViewRegistrations, false, false, this.ViewModel.ZoneName );

                this.Navigation.PushAsyncFixed( drawingPage );
            }
        }

        /// <summary>
        /// Each status change is reported to the app rater before hosts are notified.
        /// </summary>
        private void Status_Changed( object sender, EventArgs e )
        {
            CalbedexUtil.AppRater.ActivityActionPerformed();

            this.ActivityChanged?.Invoke( sender, e );
        }

        private void ViewModel_AttachmentsChanged( object sender, EventArgs e )
        {
            // The rebuild touches grid children, so it is posted to the main thread whatever
            // thread raised the event.
            MainThread.BeginInvokeOnMainThread( this.UpdateAttachments );
        }

        protected override void OnSizeAllocated( double width, double height )
        {
            base.OnSizeAllocated( width, height );

            ScreenOrientation OrientationSize = width > height ? ScreenOrientation.Landscape : ScreenOrientation.Portrait;

            // An orientation of Unknown or an unchanged orientation skips the rebuild. Simple
            // resizes therefore keep the existing grid, and its image widths stay based on the
            // device width.
            if ( this.CurrentScreenOrientation != ScreenOrientation.Unknown && this.CurrentScreenOrientation != OrientationSize )
            {
                this.CurrentScreenOrientation = OrientationSize;
                this.UpdateAttachments();
            }
        }
        
        /// <summary>
        /// Undoes every subscription made in the constructor; the chat-page handlers are already
        /// removed on Popped.
        /// </summary>
        protected override void DisposePage()
        {
            base.DisposePage();

            this.ViewModel.StatusChanged -= this.Status_Changed;
            this.ViewModel.AttachmentsChanged -= this.ViewModel_AttachmentsChanged;
            
            Outbox<ChecklistAction>.Instance.Changed2 -= this.Checklist_Changed;
            Outbox<ControlPlanRegistrationAction>.Instance.Changed2 -= this.ControlPlan_Changed;
        }
    }
}
