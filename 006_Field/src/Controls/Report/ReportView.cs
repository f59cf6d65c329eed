/*
 * Turns a report model into a vertical stack of Xamarin.Forms views and wires their taps to
 * callbacks or page navigation. Render clears the stack and walks the report's groups in order,
 * sending each item by its runtime type to a builder that appends one view. Column groups use one
 * grid column pair on narrow devices and two pairs otherwise. Each row layout is chosen by
 * measuring the longest key and value text against the available screen width. The public fields
 * Selection and ParentPage are read by the location-image and attachment builders, so they need to
 * be set before Render is called.
 */
using Common.Caching;
using Common.Caching.Synchronization;
using Common.Controls;
using Common.Controls.Form;
using Common.DependencyServices;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Service;
using Field.Utilities;
using Field.ViewModels;
using Field.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace Field.Controls.Report {
    /// <summary>
    /// A StackLayout whose children are thrown away and rebuilt on every Render call; nothing from
    /// an earlier report is kept.
    /// </summary>
    public class ReportView : StackLayout {
        /// <summary>
        /// Called with the tapped item by the rows AddSendChecklistItem builds. The tap handler
        /// invokes it directly, so it must be assigned before such a row can be tapped.
        /// </summary>
        public Action<SendChecklistItem> SendChecklistItemClick;

        /// <summary>
        /// The drawing selection that should be shown by default when going to the drawing view.
        /// This should be set directly after instansiation.
        /// </summary>
        public BimSelection Selection;

        /// <summary>
        /// The parent page. Used to call functions in the parent.
        /// </summary>
        public ReportPage ParentPage;

        /// <summary>
        /// Read once per task at render time and copied into each TaskAttachment's Clicked.
        /// Assigning a new delegate after Render does not affect rows that are already built.
        /// </summary>
        public Action<TaskAttachmentData> LinkedTaskClick;

        /// <summary>
        /// True on phones, or on any device whose reported width is 375 or less. It is evaluated on
        /// every access, so it follows the current device dimensions. It selects single versus
        /// double columns, the entry key/value ratio, and what Automatic formatting resolves to.
        /// </summary>
        public static bool IsNarrowDevice =>
            Device.Idiom == TargetIdiom.Phone ||
            DependencyServiceFactory.AppUtils.GetDeviceDimensions().Width <= 375;

        public ReportView() {
            Spacing = 10d;
            Padding = new Thickness(0, 10);
        }

        /// <summary>
        /// Clearing first makes Render idempotent: a second call replaces the content instead of
        /// appending. A null report leaves the view empty.
        /// </summary>
        public void Render(Common.Models.Report report) {
            Children.Clear();
            if (report == null) {
                return;
            }

            // The title block is added only when a title exists, so the number and type name are
            // not shown on their own.
            if (!string.IsNullOrEmpty(report.Title)) {
                AddTitleEntry(report.Title, report.Number, report.TypeName, report.Color);
            }

            // Views are appended in the same order as Groups. An item whose type matches none of
            // the branches adds nothing.
            foreach (IReportGroupItem groupItem in report.Groups) {
                if (groupItem is ReportHeader header) {
                    AddHeader(header);
                } else if (groupItem is ReportLinkedTasks group) {
                    AddLinkedTasks(group.LinkedTasks);
                } else if (groupItem is ReportColumn column) {
                    // On narrow devices columns A and B are merged into one list, instead of being
                    // shown side by side.
                    if (IsNarrowDevice) {
                        AddSingleColumn(column);
                    } else {
                        AddDoubleColumn(column);
                    }
                } else if (groupItem is ReportEntry entry) {
                    AddEntry(entry);
                } else if (groupItem is ReportLocation2D location2D) {
                    AddLocationImages(location2D.ImageFarURL, location2D.ImageCloseURL);
                } else if (groupItem is ReportLocation2D3D location2D3D) {
                    AddLocationImages(location2D3D.Image2DFarURL, location2D3D.Image2DCloseURL, location2D3D.Image3DURL);
                } else if (groupItem is SendChecklistItem sendChecklistItem) {
                    AddSendChecklistItem(sendChecklistItem);
                } else if (groupItem is SendChecklistStatus sendChecklistStatus) {
                    AddSendChecklistStatus(sendChecklistStatus);
                } else if (groupItem is SendChecklistAudits sendChecklistAudits) {
                    AddSendChecklistAudits(sendChecklistAudits);
                }
            }

            // Whitespace-only footer text is skipped, unlike the title, which only skips null or
            // empty.
            if (!string.IsNullOrWhiteSpace(report.FooterText)) {
                AddFooterText(report.FooterText);
            }
        }

        /// <summary>
        /// When a color is given, numberColumn becomes 1 so the color dot can occupy column 0 on
        /// the left of the number and title.
        /// </summary>
        private void AddTitleEntry(string title, string number, string typeName, uint? color = null) {
            int numberColumn = color.HasValue ? 1 : 0;
            int circleSize = 14;
            var outerStack = new StackLayout {
                BackgroundColor = CalbedexColors.White,
                Padding = 0
            };

            var titleEntryGrid = new Grid {
                BackgroundColor = CalbedexColors.White,
                Padding = new Thickness(10, 10, 10, !string.IsNullOrEmpty(typeName) ? 0 : 10)
            };
            titleEntryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            titleEntryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            titleEntryGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            titleEntryGrid.Children.Add(new Label {
                Text = number,
                VerticalTextAlignment = TextAlignment.Start,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                FontAttributes = FontAttributes.Bold
            }, numberColumn, 0);

            titleEntryGrid.Children.Add(new Label {
                Text = title,
                VerticalTextAlignment = TextAlignment.Start,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
            }, numberColumn, 1);

            // The dot is added without a position, so it lands in column 0, row 0, beside the
            // number.
            if (color.HasValue) {
                titleEntryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                var dotFrame = GetColorDot(color.Value, circleSize);
                dotFrame.VerticalOptions = LayoutOptions.Start;
                // Platform-dependent top offset for the dot, which is pinned to the top of the row
                // by VerticalOptions.Start.
                dotFrame.Margin = new Thickness(0, CalbedexUtil.OnPlatform<int>(6,8,0), 0, 0);
                titleEntryGrid.Children.Add(dotFrame);
            }

            outerStack.Children.Add(titleEntryGrid);

            if (!string.IsNullOrEmpty(typeName)) {
                var typeNameGrid = new Grid {
                    BackgroundColor = CalbedexColors.White,
                    Padding = new Thickness(10, 0, 10, 10)
                };
                typeNameGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                typeNameGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                typeNameGrid.Children.Add(new Label {
                    Text = typeName,
                    VerticalTextAlignment = TextAlignment.Center
                }, 0, 0);

                if (color.HasValue) {
                    // The type name is indented by the dot's width plus the column gap so it
                    // starts under the number, not under the dot. For example, with a
                    // ColumnSpacing of 6 the left padding becomes 10 + 14 + 6 = 30.
                    typeNameGrid.Padding = new Thickness(typeNameGrid.Padding.Left + circleSize + typeNameGrid.ColumnSpacing, typeNameGrid.Padding.Top, typeNameGrid.Padding.Right, typeNameGrid.Padding.Bottom);
                }

                outerStack.Children.Add(typeNameGrid);
            }

            Children.Add(outerStack);
        }

        /// <summary>
        /// Two auto-height rows: a bold "Associated tasks" header and a horizontally scrolling
        /// strip. The strip gives each task its own auto-width column in a single row.
        /// </summary>
        private void AddLinkedTasks(System.Collections.ObjectModel.ObservableCollection<TaskAttachmentData> linkedTasks) {
            var grid = new MR.Gestures.Grid {
                BackgroundColor = CalbedexColors.White
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Android uses the Small named size for this header, and other platforms use Medium.
            var size = Device.RuntimePlatform == Device.Android ? NamedSize.Small : NamedSize.Medium;
            grid.AddChild(new Label { Text = L.T("Associated tasks"), FontAttributes = FontAttributes.Bold, Padding = new Thickness(10, 10, 10, 5), FontSize = Device.GetNamedSize(size, typeof(Label)) }, 0, 0);

            var innerGrid = new MR.Gestures.Grid();
            int i = 0;
            foreach (var task in linkedTasks) {
                var taskAttachment = new TaskAttachment(task) { Clicked = LinkedTaskClick };
                // Adding to the delegate makes a tap run both the externally supplied
                // LinkedTaskClick and this view's own navigation.
                taskAttachment.Clicked += LinkedTask_Clicked;
                innerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                innerGrid.AddChild(taskAttachment, 0, i++, 1, 1);
            }

            grid.AddChild(new ScrollView {Content = innerGrid, Orientation = ScrollOrientation.Horizontal, VerticalOptions = LayoutOptions.FillAndExpand, Padding = new Thickness(10, 0, 10, 10), HorizontalScrollBarVisibility = ScrollBarVisibility.Never}, 1, 0);

            Children.Add(grid);
        }

        /// <summary>
        /// If the outbox holds an available queued action for this task's Guid, that action opens
        /// modally in ComposeTaskPage. If the out value is null, the task's report page is pushed
        /// using TaskID, which must then have a value. A false result with a non-null action opens
        /// nothing.
        /// </summary>
        private async void LinkedTask_Clicked(TaskAttachmentData linkedTask) {
            if(Outbox<TaskAction>.Instance.TryGetActionIfAvailable(linkedTask.Guid, out TaskAction action)) {
                ComposeTaskPage page = new ComposeTaskPage(action.Data, null, false, action);
                await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page));
            } else if (action == null) {
                await Navigation.PushAsyncFixed(new ReportPage(new Field.ViewModels.ReportViewModel(linkedTask.TaskID.Value)));
            }
        }

        /// <summary>
        /// An entry block shows header lines, then a two-column key/value grid, then an optional
        /// two-wide attachment grid, all on one white stack padded by 10.
        /// </summary>
        private void AddEntry(ReportEntry entry) {
            int padding = 10;
            var outerStack = new StackLayout {
                BackgroundColor = CalbedexColors.White,
                Padding = padding
            };

            outerStack.Children.Add(new Label { Text = entry.Header1, FontAttributes = FontAttributes.Bold });
            if (!string.IsNullOrEmpty(entry.Header2)) {
                outerStack.Children.Add(new Label { Text = entry.Header2 });
            }
            
            var grid = new Grid();
            // Key and value columns split 0.5/0.5 on narrow devices and 0.3/0.7 otherwise. Wide
            // formatting in AddRows overrides both widths to 0.5.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(IsNarrowDevice ? 0.5 : 0.3, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(IsNarrowDevice ? 0.5 : 0.7, GridUnitType.Star) });
            AddRows(grid, entry.Lines, 0, GetFormatting(entry));
            outerStack.Children.Add(grid);

            // The null-conditional makes a null attachment list compare as false, so no attachment
            // grid is built for it.
            if(entry.Attachments?.Count > 0) {
                var attachmentsColumns = 2;
                var attachmentsColumnSpacing = 5;
                var attachmentsGrid = new Grid {ColumnSpacing = attachmentsColumnSpacing, RowSpacing = attachmentsColumnSpacing };
                for (int i = 0; i < attachmentsColumns; i++) {
                    attachmentsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                }
                var rowIndex = 0;
                var columnIndex = 0;
                // Tile size comes from the device width minus one column gap, divided by the
                // column count, minus the padding. For a width of 375 that gives (375 − 5) / 2 −
                // 10 = 175, used as both the row height and the AttachmentView size.
                var attachmentSize = (DependencyServiceFactory.AppUtils.GetDeviceDimensions().Width - attachmentsColumnSpacing) / attachmentsColumns - padding;

                foreach (var attachment in entry.Attachments) {
                    // A row definition is added only when a new pair starts. Three attachments
                    // therefore produce two rows, and the second row has one empty cell.
                    if (columnIndex == 0) {
                        attachmentsGrid.RowDefinitions.Add(new RowDefinition { Height = attachmentSize });
                    }
                    // ParentPage is dereferenced here, so it must be set whenever an entry has
                    // attachments.
                    var signedAttachmentView = new AttachmentView(attachment, entry.Attachments, attachmentSize, ParentPage.ImageThumbnailDisposeTag);
                    attachmentsGrid.Children.Add(signedAttachmentView, columnIndex, rowIndex);
                    columnIndex += 1;
                    if (columnIndex == attachmentsColumns) {
                        columnIndex = 0;
                        rowIndex += 1;
                    }
                }
                outerStack.Children.Add(attachmentsGrid);
            }
           
            Children.Add(outerStack);
        }

        /// <summary>
        /// Column B follows column A in one list. A null ColumnB is replaced with an empty list,
        /// but ColumnA is passed straight to AddRange, which throws on null.
        /// </summary>
        private void AddSingleColumn(ReportColumn column) {
            var grid = new SingleColumnGrid();
            int rowOffset = 0;
            if (!string.IsNullOrEmpty(column.Title)) {
                AddTitle(grid, column.Title);
                // The title occupies row 0, so the data rows start at row 1.
                rowOffset = 1;
            }

            var columnAandB = new List<ReportLine>();
            columnAandB.AddRange(column.ColumnA);
            columnAandB.AddRange(column.ColumnB ?? new List<ReportLine>());
            
            // Lines with both key and value empty are dropped so they do not produce blank rows in
            // the merged list.
            columnAandB.RemoveAll(x => string.IsNullOrEmpty(x.Key) && string.IsNullOrEmpty(x.Value));

            // Formatting is measured on the original column, not on the filtered list. The longest
            // key and value are the same because the removed lines are empty.
            AddRows(grid, columnAandB, 0, GetFormatting(column, grid.ColumnSpacing, grid.Padding), rowOffset);
            Children.Add(grid);
        }

        /// <summary>
        /// Column A fills grid columns 0–1 and column B fills 2–3. Both use one shared formatting,
        /// so their rows line up.
        /// </summary>
        private void AddDoubleColumn(ReportColumn column) {
            var grid = new DoubleColumnGrid();
            int rowOffset = 0;
            if (!string.IsNullOrEmpty(column.Title)) {
                rowOffset = 1;
                AddTitle(grid, column.Title);
            }
            var formatting = GetFormatting(column, grid.ColumnSpacing, grid.Padding, true);
            AddRows(grid, column.ColumnA, 0, formatting, rowOffset);
            // Only the column-0 pass adds row definitions, so column B's rows reuse the ones
            // column A created.
            AddRows(grid, column.ColumnB, 1, formatting, rowOffset);
            Children.Add(grid);
        }

        /// <summary>
        /// Places each line's key and value in the grid column pair starting at 2 × column,
        /// beginning at rowOffset to skip a title row. A null list adds nothing.
        /// </summary>
        private void AddRows(Grid grid, List<ReportLine> items, int column = 0, RowFormatting formatting = RowFormatting.SingleRow, int rowOffset = 0) {
            if (items == null) {
                return;
            }

            int itemIndex = rowOffset;
            if (formatting == RowFormatting.Wide) {
                //To make sure double columns will look the same in wide format, we make the columns evenly sized
                foreach (var columnDefinition in grid.ColumnDefinitions) {
                    // Every column in the grid is set to 0.5 star, so in a four-column double grid
                    // all four columns are equal.
                    columnDefinition.Width = new GridLength(0.5, GridUnitType.Star);
                }
            }
            foreach (var item in items) {
                if (column == 0) {
                    // In Wide mode this line plus the two below add three row definitions per
                    // item; in SingleRow mode it adds one.
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                }
                var keyLabel = new Label { Text = item.Key, FontAttributes = FontAttributes.Bold, LineBreakMode = LineBreakMode.CharacterWrap };
                var valueView = GetValueView(item);

                // Wide mode stacks key, value and a 6-unit spacer in three rows, each spanning
                // both columns of the pair. For example, with rowOffset 1 and two items, the rows
                // are 1–3 and 4–6, so itemIndex advances by 3.
                if (formatting == RowFormatting.Wide) {
                    if (column == 0) {
                        grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(6) });
                    }
                    grid.AddChild(keyLabel, itemIndex, 0 + 2 * column, 1, 2);
                    grid.AddChild(valueView, itemIndex + 1, 0 + 2 * column, 1, 2);
                    grid.AddChild(new BoxView { HeightRequest = 6 }, itemIndex + 2, 0 + 2 * column, 1, 2);
                    itemIndex += 3;
                } else {
                    // SingleRow mode puts the key and value side by side in one row, and itemIndex
                    // advances by 1.
                    grid.AddChild(keyLabel, itemIndex, 0 + 2 * column, 1, 1);
                    grid.AddChild(valueView, itemIndex, 1 + 2 * column, 1, 1);
                    itemIndex++;
                }
            }
        }

        /// <summary>
        /// Adds row 0 with a large bold gray label spanning two columns. This is why callers pass a
        /// rowOffset of 1 once a title exists.
        /// </summary>
        private void AddTitle(Grid grid, string header, RowFormatting formatting = RowFormatting.SingleRow) {
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var titlelabel = new Label { Text = header, FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)), TextColor = CalbedexColors.GrayDim, FontAttributes = FontAttributes.Bold, LineBreakMode = LineBreakMode.CharacterWrap };
            grid.AddChild(titlelabel, 0, 0, 1, 2);
        }

        /// <summary>
        /// Link lines get dark-green text and a tap handler that calls LineTapped, while other
        /// lines use the line's own TextColor. A CircleColor wraps the label in a horizontal stack
        /// with a 10-unit dot before it.
        /// </summary>
        private View GetValueView(ReportLine item) {
            Label label;
            if (item.IsLink) {
                label = new global::Common.Controls.ExtendedLabel { Text = item.Value, TextColor = CalbedexColors.CalbedexDarkGreen, VerticalOptions = LayoutOptions.CenterAndExpand };
                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += (o, e) => LineTapped(item);
                label.GestureRecognizers.Add(tapGestureRecognizer);
            } else {
                label = new Label { Text = item.Value, TextColor = item.TextColor, VerticalOptions = LayoutOptions.CenterAndExpand };
            }

            if (item.CircleColor != null) {
                var dotFrame = GetColorDot(item.CircleColor.Value, 10);

                var outerstack = new StackLayout { Orientation = StackOrientation.Horizontal };
                outerstack.Children.Add(dotFrame);
                outerstack.Children.Add(label);
                return outerstack;
            }

            return label;
        }

        /// <summary>
        /// Only TaskReportLine values navigate. Having both checklist IDs takes precedence and
        /// opens the checklist page; otherwise a reflected checklist ID opens the control-plan
        /// registration page. When a helper returns null, nothing is pushed.
        /// </summary>
        private async void LineTapped(ReportLine item) {
            if (item is TaskReportLine tr) {
                if (tr.ChecklistID != null && tr.ChecklistTypeID != null) {
                    Page checklistPage = FieldChecklistUtilities.GetChecklistPageWithOutboxCheck(tr.ChecklistTypeID.Value, tr.ChecklistID.Value, tr.Value, false);
                    if (checklistPage != null) {
                        await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(checklistPage));
                    }
                } else if (tr.ReflectedChecklistID != null) {
                    ComposeControlPlanRegistrationPage checklistPage = ControlPlanUtilities.GetControlPlanRegistrationPageWithOutboxCheck(tr.ReflectedChecklistID.Value, tr.Value);
                    if (checklistPage != null) {
                        await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(checklistPage));
                    }
                }
            }
        }

        /// <summary>
        /// A plain gray caption on the view's background, with no bottom margin, so it sits
        /// directly above the next block.
        /// </summary>
        private void AddHeader(ReportHeader header) {
            var titleLabel = new Label { Text = header.Title, TextColor = CalbedexColors.Gray, Margin = new Thickness(10, 10, 10, 0) };
            Children.Add(titleLabel);
        }

        /// <summary>
        /// Row height is half the device width, for example 200 for a width of 400. Without a 3D
        /// image, the far and close 2D images sit side by side in one row. With one, the two 2D
        /// images stack in column 0 in rows of 100 each, and the 3D image spans both rows in column
        /// 1.
        /// </summary>
        private void AddLocationImages(string image2DFar, string image2DClose, string image3D = null) {
            var width = DependencyServiceFactory.AppUtils.GetDeviceDimensions().Width;
            var height = width * 0.5;
            var grid = new MR.Gestures.Grid {
                BackgroundColor = new Color(0.8),
                ColumnSpacing = 1,
                RowSpacing = 1,
                AutomationId = "LocationImages"
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
            if (string.IsNullOrEmpty(image3D)) {
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(height) });
                grid.Children.Add(GetLocationImage(image2DFar, Aspect.AspectFit), 0, 0);
                grid.Children.Add(GetLocationImage(image2DClose, Aspect.AspectFill), 1, 0);
            } else {
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(height/2) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(height/2) });
                grid.Children.Add(GetLocationImage(image2DFar, Aspect.AspectFit), 0, 0);
                grid.Children.Add(GetLocationImage(image2DClose, Aspect.AspectFill), 0, 1);
                grid.Children.Add(GetLocationImage(image3D, Aspect.AspectFill), 1, 2, 0, 2);
            }

            Children.Add(grid);

            // Row heights are recomputed from the current device width on each layout pass, so
            // they track changes such as rotation.
            grid.LayoutChanged += LocationViewGrid_LayoutChanged;
            // Pressing dims the grid to 0.6 opacity and releasing restores it, giving touch
            // feedback before the tap runs.
            grid.DownCommand = new ClickCommand(o => grid.Opacity = 0.6);
            grid.UpCommand = new ClickCommand(o => grid.Opacity = 1);
            grid.TappingCommand = new ClickCommand(o => {
                // Without a drawing, and unless the location is 3D, the code shows an alert
                // instead of navigating. The message depends on whether the BIM cache is updating,
                // has failed or neither, and an update is started in every case. Otherwise a
                // DrawingPage opens with Selection.Clone(), so Selection must be set before a tap.
                if (Selection.BimDrawing == null && Selection.LocationType != LocationType.ThreeD) {
                    string message;
                    if (ProjectCache.Instance.Bim.Updating) {
                        message = L.T("Please try again later.");
                    } else if (ProjectCache.Instance.Bim.UpdateFailed) {
                        message = L.T("An error occurred when downloading building information. Please try again later.");
                    } else {
                        message = L.T("The drawing for this registration might be deleted.");
                    }
                    ParentPage?.DisplayAlert(L.T("Drawing material is not available"), message, L.T("OK"));
                    ProjectCache.Instance.Bim.Update();
                    return;
                }

                var p = new DrawingPage(Selection.Clone(), Mode.ViewLocation);
                Navigation.PushAsyncFixed(p);
            });
        }

        /// <summary>
        /// The one-row and two-row cases match the two layouts that AddLocationImages builds. Any
        /// other row count is left unchanged.
        /// </summary>
        private void LocationViewGrid_LayoutChanged(object sender, EventArgs e) {
            var width = DependencyServiceFactory.AppUtils.GetDeviceDimensions().Width;
            var height = width * 0.5;
            var grid = sender as Grid;
            if (grid.RowDefinitions.Count == 1) {
                grid.RowDefinitions[0].Height = new GridLength(height);
            } else if (grid.RowDefinitions.Count == 2) {
                grid.RowDefinitions[0].Height  = new GridLength(height/2);
                grid.RowDefinitions[1].Height  = new GridLength(height / 2);
            }
        }

        /// <summary>
        /// The image and an activity indicator share the single cell. The indicator's running and
        /// visible states are bound to the image's ImageLoading, so it shows only while loading.
        /// The initial true values hold only until the binding applies.
        /// </summary>
        private Grid GetLocationImage(string url, Aspect aspect = Aspect.AspectFit) {
            // The URL is passed through HTTPSify before loading. The dispose tag comes from
            // ParentPage, which must therefore be set.
            var image2d = new CachedImage(UrlUtilities.HTTPSify(url), true) {
                BackgroundColor = CalbedexColors.White,
                Aspect = aspect,
                IsOpaque = false,
                DisposeTag = ParentPage.ImageThumbnailDisposeTag
            };

            var grid = new Grid {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.Children.Add(image2d, 0, 0);

            var activityIndicator = new ActivityIndicator {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsRunning = true,
                IsVisible = true,
            };
            activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty,
                nameof(CachedImage.ImageLoading));
            activityIndicator.SetBinding(IsVisibleProperty,
                nameof(CachedImage.ImageLoading));
            activityIndicator.BindingContext = image2d;
            grid.Children.Add(activityIndicator, 0, 0);

            return grid;
        }

        /// <summary>
        /// A small gray centered label on the view's background, padded by 10 on all sides.
        /// </summary>
        private void AddFooterText(string text) {
            var outerStack = new StackLayout {
                Padding = 10
            };
            var footerText = new Label {
                Text = text,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = CalbedexColors.Gray,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };

            outerStack.Children.Add(footerText);
            Children.Add(outerStack);
        }

        private void AddSendChecklistItem(SendChecklistItem item) {
            // The color is refreshed first because item.Color is read for the dot below.
            item.UpdateColor();

            var grid = new MR.Gestures.Grid {
                BackgroundColor = CalbedexColors.White,
                Padding = new Thickness(10)
            };
            int col = 0;
            // Four columns hold the dot, the bold number, the name (which takes the remaining
            // width) and the disclosure arrow. col++ moves each child one column to the right.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            grid.AddChild(GetColorDot(item.Color, 10), 0, col++);
            grid.AddChild(new Label { Text = item.IdentificationNumber, FontAttributes = FontAttributes.Bold, VerticalOptions = LayoutOptions.Center, TextColor = CalbedexColors.Black }, 0, col++);
            grid.AddChild(new Label { Text = item.Name, VerticalOptions = LayoutOptions.Center, TextColor = CalbedexColors.Black }, 0, col++);
            grid.AddChild(new Image { Source = "DisclosureArrow.png" }, 0, col++);

            grid.DownCommand = new ClickCommand(o => grid.Opacity = 0.6);
            grid.UpCommand = new ClickCommand(o => grid.Opacity = 1);
            grid.TappingCommand = new ClickCommand(o => {
                SendChecklistItemClick.Invoke(item);
            });

            Children.Add(grid);
        }

        /// <summary>
        /// Builds three key/value lines, drops those with blank values, and always renders them
        /// through AddSingleColumn, regardless of device width. If all three are blank, an empty
        /// grid is still added.
        /// </summary>
        private void AddSendChecklistStatus(SendChecklistStatus item) {
            var column = new ReportColumn {
                ColumnA = new List<ReportLine> {
                    new ReportLine {
                        Key = L.T("Created by"),
                        Value = item.CreatedBy
                    },
                    new ReportLine {
                        Key = L.T("Deadline"),
                        Value = item.Deadline
                    },
                    new ReportLine {
                        Key = L.T("Responsible"),
                        Value = item.Responsible
                    },
                }
            };
            column.ColumnA.RemoveAll(l => string.IsNullOrWhiteSpace(l.Value));
            AddSingleColumn(column);
        }

        /// <summary>
        /// Each audit becomes a white card with the description and then "author · time" in small
        /// gray text. The 1-unit spacing leaves thin gaps between cards. An empty audit list adds
        /// an empty stack.
        /// </summary>
        private void AddSendChecklistAudits(SendChecklistAudits audits) {
            var outerStack = new StackLayout {
                Spacing = 1
            };
            
            foreach (var audit in audits.Audits) {
                var grid = new MR.Gestures.Grid {
                    BackgroundColor = CalbedexColors.White,
                    Padding = new Thickness(10),
                    RowSpacing = 10
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var descriptionLabel = new Label { Text = audit.Description, TextColor = CalbedexColors.Black };
                var headerLabel = new Label { Text = audit.Author + " · " + audit.Time, TextColor = CalbedexColors.Gray, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) };

                grid.AddChild(descriptionLabel, 0, 0);
                grid.AddChild(headerLabel, 1, 0);

                outerStack.Children.Add(grid);
            }
            
            Children.Add(outerStack);
        }

        /// <summary>
        /// Automatic resolves to Wide on narrow devices and to SingleRow otherwise; explicit values
        /// pass through unchanged.
        /// </summary>
        private RowFormatting GetFormatting(ReportEntry entry) {
            var formatting = entry.Formatting;
            if (formatting == RowFormatting.Automatic) {
                formatting = IsNarrowDevice ? RowFormatting.Wide : RowFormatting.SingleRow;
            }
            return formatting;
        }

        /// <summary>
        /// Calculate when to switch to wide mode based on column data.
        /// </summary>
        private RowFormatting GetFormatting(ReportColumn column, double columnSpacing, Thickness gridPadding, bool isDoubleColumn = false) {
            // Example for a single column: padding of 10 on each side gives 20, plus a spacing of
            // 6 × 3 gives 38. With 300 of text, contentWidth is 338, which is under a 375 width
            // and yields SingleRow. As a double column, textPosFix is 20 + 6 = 26, contentWidth is
            // 326, and half the width is 187.5, so the result is Wide.
            var textSize = GetMaxColumnTextSize(column); // Get size of largest text combination of key header and value header
            //configure the gaps between columns and grid padding like two widths or zero width
            var textPosFix = (gridPadding.HorizontalThickness) + ((isDoubleColumn) ? (columnSpacing * 1) : (columnSpacing * 3));
            var contentWidth = textSize + textPosFix;

            //calcuate avilablew with on the screen
            IAppUtils utils = DependencyServiceFactory.AppUtils;
            Size dimensions = utils.GetDeviceDimensions();
            Thickness insets = utils.GetSafeAreaInset();
            // Left and right safe-area insets are subtracted so the comparison uses the width
            // actually usable for content.
            double availableWidth = dimensions.Width - (insets.Left + insets.Right);

            if (isDoubleColumn) {
                availableWidth = availableWidth / 2;
            }

            // The comparison is strict, so content exactly as wide as the available space gives
            // Wide.
            if (contentWidth < availableWidth) {
                return RowFormatting.SingleRow;
            } else {
                return RowFormatting.Wide;
            }
        }

        private Frame GetColorDot(uint color, int size) {
            // OR-ing in 0xFF000000 forces the alpha byte to full, so an ARGB value without alpha,
            // such as 0x00FF0000, becomes opaque red.
            return GetColorDot(Color.FromUint(color | 0xFF000000), size);
        }

        private Frame GetColorDot(Color color, int size) {
            // Integer division gives the corner radius, so a size of 14 yields 7 and a perfect
            // circle, while an odd size such as 11 yields 5.
            var dotFrame = new Frame {BackgroundColor = color, HeightRequest = size, WidthRequest = size, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, CornerRadius = (float)(size / 2), HasShadow = false, Padding = 0};
            return dotFrame;
        }

        /// <summary>
        /// Used when determening if formatting should be SingleRow or Wide.
        /// </summary>
        private double GetMaxColumnTextSize(ReportColumn column) {
            // All three platform values are Default, so the measurement font size is the same on
            // every platform.
            var fontsize = Device.GetNamedSize(CalbedexUtil.OnPlatform(NamedSize.Default, NamedSize.Default, NamedSize.Default), typeof(Label));

            // Keys and values from both columns are measured together, so a double column is
            // judged by its longest text on either side.
            var columnAandB = new List<ReportLine>();
            if (column.ColumnA != null) {
                columnAandB.AddRange(column.ColumnA);
            }
            if (column.ColumnB != null) {
                columnAandB.AddRange(column.ColumnB);
            }
            return CalcLongestReportLineCombination(columnAandB, fontsize);
        }

        /// <summary>
        /// Newline characters. Do not use in reportlines
        /// </summary>
        private double CalcLongestReportLineCombination(List<ReportLine> reportLines, double fontSize) {
            // With no lines the text width is 0, so the formatting choice rests on padding and
            // spacing alone.
            if (reportLines == null || reportLines.Count == 0) {
                return 0.0;
            }
            IAppUtils utils = DependencyServiceFactory.AppUtils;
            // The longest key is chosen by character count, not rendered width. A tie goes to the
            // later line, a null key is never chosen, and the seed "" ensures the result is never
            // null. For example, "Responsible" (11 characters) beats "Created by" (10).
            string maxKey = reportLines.Aggregate("", (max, cur) => max.Length > (cur.Key?.Length ?? -1) ? max : cur.Key);
            string maxValue = reportLines.Aggregate("", (max, cur) => max.Length > (cur.Value?.Length ?? -1) ? max : cur.Value);

            double keyWith = utils.MeasureTextSize(maxKey, fontSize).Width;
            double valueWith = utils.MeasureTextSize(maxValue ?? "", fontSize).Width;
            // The longest key and longest value may come from different lines. Their widths are
            // summed as a worst case for one row.
            return keyWith + valueWith;
        }
    }
}
