/*
 * Supplies the step-by-step instruction pages shown before a 360 camera walk. The list is chosen
 * by camera model and by whether the camera is connected or the connection failed. The constructor
 * picks one of three lists per model: the full setup (power on, Wi-Fi, join network, mount), a
 * single mount page when already connected, or a two-page recovery list after a failure. Count
 * follows OnboardingItems and CurrentStep tracks the visible page, both for binding. The opt-out
 * flag is stored in AppSettings rather than in the instance. Each page is a SitewalkOnboardingItem
 * whose image is loaded from an embedded resource path.
 */
using Common.DependencyServices;
using Common.Utilities;
using Common.ViewModels;
using System;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Common.Models;


namespace Field.ViewModels
{
    public class SitewalkCameraOnboardingViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for the page list. It stays null if the constructor receives a camera
        /// value the switch does not handle.
        /// </summary>
        ObservableCollection<SitewalkOnboardingItem> _OnboardingItems;
        public ObservableCollection<SitewalkOnboardingItem> OnboardingItems
        {
            get { return _OnboardingItems; }
            set
            {
                _OnboardingItems = value;
                OnPropertyChanged(nameof(OnboardingItems));
                // Count has no setter of its own, so replacing the list must also announce Count
                // for bindings to refresh.
                OnPropertyChanged(nameof(Count));
            }
        }

        /// <summary>
        /// Zero-based index of the page in view. Nothing here bounds-checks it against Count.
        /// </summary>
        int _CurrentStep = 0;
        public int CurrentStep
        {
            get { return _CurrentStep; }
            set
            {
                _CurrentStep = value;
                OnPropertyChanged(nameof(CurrentStep));
            }
        }

        /// <summary>
        /// Not cached: each get reads AppSettings and each set writes it, so the value persists
        /// across instances. No property-changed notification is raised on set.
        /// </summary>
        public bool CameraOnboardingDisabled
        {
            get { return AppSettings.GetBoolean("CameraOnboardingDisabled"); }
            set
            {
                AppSettings.SetBoolean("CameraOnboardingDisabled", value);
            }
        }

        public Thickness SafeArea
        {
            get
            {
                // On tablets no inset is applied. On other devices the inset comes from the
                // platform service, with onlyForScreenEdge false.
                if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
                    return default(Thickness);
                else
                    return DependencyServiceFactory.AppUtils.GetSafeAreaInset(onlyForScreenEdge: false);
            }
        }

        /// <summary>
        /// Hidden after a failed connection, since the constructor sets it to the negation of
        /// connectionFailed.
        /// </summary>
        bool _ShowOnboardingSwitch = false;
        public bool ShowOnboardingSwitch
        {
            get
            {
                return _ShowOnboardingSwitch;
            }
            set
            {
                _ShowOnboardingSwitch = value;
                OnPropertyChanged(nameof(ShowOnboardingSwitch));
            }
        }

        public int Count
        {
            // Returns 0 while OnboardingItems is null, so bindings never see a null count.
            get { return OnboardingItems?.Count ?? 0; }
        }

        public SitewalkCameraOnboardingViewModel(
            Camera360 selectedCamera,
            bool cameraIsConnected = false,
            bool connectionFailed = false)
        {
            // Must run before the list is built only for ordering of notifications; both depend
            // solely on the constructor arguments.
            ShowOnboardingSwitch = !connectionFailed;
            SetOnboardingItems(selectedCamera, cameraIsConnected, connectionFailed);
        }

        /// <summary>
        /// Selects the list from the pair (cameraIsConnected, connectionFailed). Connected wins
        /// regardless of failure, so (true, true) gives the ready-to-record list. (false, true)
        /// gives the failure list, and (false, false) gives the full setup.
        /// </summary>
        private void SetOnboardingItems(
            Camera360 selectedCamera,
            bool cameraIsConnected = false,
            bool connectionFailed = false)
        {
            // There is no default branch, so any other camera value leaves OnboardingItems unset
            // and Count at 0.
            switch (selectedCamera)
            {
                case Camera360.RicohTheta360:
                    switch (cameraIsConnected, connectionFailed)
                    {
                        // The discard matches both values of connectionFailed once the camera is
                        // connected.
                        case (true, _):
                            OnboardingItems = GetReadyToRecordItemsForRicohZ1();
                            break;
                        case (false, true):
                            OnboardingItems = GetConnectionFailedItemsForRicohZ1();
                            break;
                        // Reached only for (false, false), the first-time setup path.
                        default:
                            OnboardingItems = GetOnboardingItemsForRicohZ1();
                            break;
                    }
                    break;
                // Same three-way choice as above, using the X-variant builders.
                case Camera360.RicohTheta360X:
                    switch (cameraIsConnected, connectionFailed)
                    {
                        case (true, _):
                            OnboardingItems = GetReadyToRecordItemsForRicohX();
                            break;
                        case (false, true):
                            OnboardingItems = GetConnectionFailedItemsForRicohX();
                            break;
                        default:
                            OnboardingItems = GetOnboardingItemsForRicohX();
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Full X-variant setup in four pages: power on, enable Wi-Fi by swiping down, join the
        /// camera network with an example name and password, then the mount page shared with the
        /// ready list.
        /// </summary>
        private ObservableCollection<SitewalkOnboardingItem> GetOnboardingItemsForRicohX()
        {
            var items = new ObservableCollection<SitewalkOnboardingItem>
            {
                new SitewalkOnboardingItem
                {
                    // Every visible string passes through L.T. The hard-coded example network name
                    // and password below do not.
                    Title = L.T("Turn on the camera"),
                    Text = L.T("Press the power button shortly."),
                    ResourcePath = "Field.Resources.ThetaX_TurnOn.png",
                },
                new SitewalkOnboardingItem
                {
                    Title = L.T("Enable the camera Wi-Fi"),
                    Text = L.T("Swipe down on the screen and press the Wi-Fi icon to turn it blue."),
                    ResourcePath = "Field.Resources.ThetaX_WiFi.png"
                },
                new SitewalkOnboardingItem
                {
                    Title = L.T("Connect to the camera Wi-Fi"),
                    Text = L.T("The Wi-Fi is named after the serial no. found at the bottom of the camera. The password is the numbers of the serial no."),
                    HintText = new FormattedString
                    {
                        Spans =
                        {
                            new Span
                            {
                                // The hint is a stack of spans: a bold label, an example value, a
                                // blank line, the same again for the password, then a tappable
                                // green link. The line breaks come from Environment.NewLine
                                // appended to each span's text.
                                Text = L.T("Example Wi-Fi name:") + Environment.NewLine,
                                FontAttributes = FontAttributes.Bold,
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(FormattedString))
                            },
                            new Span
                            {
                                Text = "THETAYR10100530.OSC" + Environment.NewLine,
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(FormattedString))
                            },
                            new Span
                            {
                                Text = Environment.NewLine
                            },
                            new Span
                            {
                                Text = L.T("Example Wi-Fi password:") + Environment.NewLine,
                                FontAttributes = FontAttributes.Bold,
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(FormattedString))
                            },
                            new Span
                            {
                                Text = "10100530" + Environment.NewLine,
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(FormattedString))
                            },
                            new Span
                            {
                                Text = Environment.NewLine
                            },
                            new Span
                            {
                                Text = L.T("Open Wi-Fi settings"),
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(FormattedString)),
                                TextColor = CalbedexColors.CalbedexGreen,
                                GestureRecognizers = { new TapGestureRecognizer{ Command = new ClickCommand(() => {
                                    // The tap queues the work onto the main thread.
                                    // IOscNetworkClient is resolved from DependencyService at tap
                                    // time, so a platform implementation must be registered by
                                    // then.
                                    MainThread.BeginInvokeOnMainThread(() => {
                                        DependencyService.Get<IOscNetworkClient>().GoToWifiActivity();
                                    } );
                                }) } }
                            }
                        }
                    },
                    ResourcePath = "Field.Resources.ThetaX_SerialNumber_Cropped.png"
                },
                MountOnboardingItemForRicohX()

            };
            return items;
        }

        /// <summary>
        /// Z1-variant setup, with the same four-page shape as the X list. It differs in wording for
        /// the Wi-Fi step, in the example network name and in image resources.
        /// </summary>
        private ObservableCollection<SitewalkOnboardingItem> GetOnboardingItemsForRicohZ1()
        {
            var items = new ObservableCollection<SitewalkOnboardingItem>
            {
                new SitewalkOnboardingItem
                {
                    Title = L.T("Turn on the camera"),
                    Text = L.T("Press the power button shortly."),
                    ResourcePath = "Field.Resources.ThetaZ1_TurnOn.png",
                },
                new SitewalkOnboardingItem
                {
                    Title = L.T("Enable the camera Wi-Fi"),
                    Text = L.T("Press the Wi-Fi button. Afterwards a Wi-Fi icon should appear on the screen."),
                    ResourcePath = "Field.Resources.ThetaZ1_WiFi.png"
                },
                new SitewalkOnboardingItem
                {
                    Title = L.T("Connect to the camera Wi-Fi"),
                    Text = L.T("The Wi-Fi is named after the serial no. found at the bottom of the camera. The password is the numbers of the serial no."),
                    HintText = new FormattedString
                    {
                        Spans =
                        {
                            new Span
                            {
                                // Same span layout as the X hint: label, value, blank line, label,
                                // value, blank line, then the settings link.
                                Text = L.T("Example Wi-Fi name:") + Environment.NewLine,
                                FontAttributes = FontAttributes.Bold,
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(FormattedString))
                            },
                            new Span
                            {
                                Text = "THETAYN10100530.OSC" + Environment.NewLine,
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(FormattedString))
                            },
                            new Span
                            {
                                Text = Environment.NewLine
                            },
                            new Span
                            {
                                Text = L.T("Example Wi-Fi password:") + Environment.NewLine,
                                FontAttributes = FontAttributes.Bold,
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(FormattedString))
                            },
                            new Span
                            {
                                Text = "10100530" + Environment.NewLine,
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(FormattedString))
                            },
                            new Span
                            {
                                Text = Environment.NewLine
                            },
                            new Span
                            {
                                Text = L.T("Open Wi-Fi settings"),
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(FormattedString)),
                                TextColor = CalbedexColors.CalbedexGreen,
                                GestureRecognizers = { new TapGestureRecognizer{ Command = new ClickCommand(() => {
                                    // Same deferred main-thread call into IOscNetworkClient as the
                                    // other hints.
                                    MainThread.BeginInvokeOnMainThread(() => {
                                        DependencyService.Get<IOscNetworkClient>().GoToWifiActivity();
                                    } );
                                }) } }
                            }
                        }
                    },
                    ResourcePath = "Field.Resources.ThetaZ1_SerialNumber_Cropped.png"
                },
                MountOnboardingItemForRicohZ1()

            };
            return items;
        }

        /// <summary>
        /// Built fresh on each call, so the setup list and the ready list never share an item
        /// instance. The X version adds a plain-text hint that the Z1 version lacks.
        /// </summary>
        private SitewalkOnboardingItem MountOnboardingItemForRicohX()
        {
            return new SitewalkOnboardingItem
            {
                Title = L.T("Mount camera"),
                Text = L.T(
                    "Mount the camera on top of your helmet with the camera lenses facing walking direction."
                ),
                HintText = L.T("Selfie sticks are not supported"),
                ResourcePath = "Field.Resources.ThetaX_CameraMount.png"
            };
        }

        /// <summary>
        /// Z1 mount page: title, text and image only, with no hint.
        /// </summary>
        private SitewalkOnboardingItem MountOnboardingItemForRicohZ1()
        {
            return new SitewalkOnboardingItem
            {
                Title = L.T("Mount the camera"),
                Text = L.T("The camera must be mounted on top of your helmet with the camera lenses facing the direction of the walk."),
                ResourcePath = "Field.Resources.ThetaZ1_CameraMount.png"
            };

        }

        /// <summary>
        /// Shown when the camera is already connected, so only the mounting step remains. The list
        /// has exactly one page.
        /// </summary>
        private ObservableCollection<SitewalkOnboardingItem> GetReadyToRecordItemsForRicohZ1()
        {
            return new ObservableCollection<SitewalkOnboardingItem>
            {
                MountOnboardingItemForRicohZ1()
            };
        }

        /// <summary>
        /// X counterpart of the one-page ready list.
        /// </summary>
        private ObservableCollection<SitewalkOnboardingItem> GetReadyToRecordItemsForRicohX()
        {
            return new ObservableCollection<SitewalkOnboardingItem>
            {
                MountOnboardingItemForRicohX()
            };
        }

        /// <summary>
        /// Two pages after a failed connection: first how to re-enable the camera Wi-Fi, then how
        /// to join the network manually through the system settings.
        /// </summary>
        private ObservableCollection<SitewalkOnboardingItem> GetConnectionFailedItemsForRicohX()
        {
            var items = new ObservableCollection<SitewalkOnboardingItem>
            {
                new SitewalkOnboardingItem
                {
                    // Reuses the Wi-Fi image from the setup list but with recovery wording.
                    Title = L.T("Connection failed"),
                    Text = L.T("Enable the camera Wi-Fi by swiping down on the screen and press the Wi-Fi icon."),
                    ResourcePath = "Field.Resources.ThetaX_WiFi.png"
                },
                new SitewalkOnboardingItem
                {
                    Title = L.T("Connect manually"),
                    Text = L.T("Optionally, the camera can be connected manually through Wi-Fi settings. The Wi-Fi and password is named after the serial number and can found at the bottom of the camera."),
                    HintText = new FormattedString
                    {
                        Spans =
                        {
                            new Span
                            {
                                // Same hint layout as the setup pages, ending in the link that
                                // opens Wi-Fi settings.
                                Text = L.T("Example Wi-Fi name:") + Environment.NewLine,
                                FontAttributes = FontAttributes.Bold,
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(FormattedString))
                            },
                            new Span
                            {
                                Text = "THETAYR10100530.OSC" + Environment.NewLine,
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(FormattedString))
                            },
                            new Span
                            {
                                Text = Environment.NewLine
                            },
                            new Span
                            {
                                Text = L.T("Example Wi-Fi password:") + Environment.NewLine,
                                FontAttributes = FontAttributes.Bold,
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(FormattedString))
                            },
                            new Span
                            {
                                Text = "10100530" + Environment.NewLine,
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(FormattedString))
                            },
                            new Span
                            {
                                Text = Environment.NewLine
                            },
                            new Span
                            {
                                Text = L.T("Open Wi-Fi settings"),
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(FormattedString)),
                                TextColor = CalbedexColors.CalbedexGreen,
                                GestureRecognizers = { new TapGestureRecognizer{ Command = new ClickCommand(() => {
                                    // Same tap handling as the setup hints: queued to the main
                                    // thread, with the service resolved on tap.
                                    MainThread.BeginInvokeOnMainThread(() => {
                                        DependencyService.Get<IOscNetworkClient>().GoToWifiActivity();
                                    } );
                                }) } }
                            },
                        }
                    },
                    ResourcePath = "Field.Resources.ThetaX_SerialNumber_Cropped.png"
                }
            };
            return items;
        }

        /// <summary>
        /// Z1 counterpart of the two-page failure list.
        /// </summary>
        private ObservableCollection<SitewalkOnboardingItem> GetConnectionFailedItemsForRicohZ1()
        {
            var items = new ObservableCollection<SitewalkOnboardingItem>
            {
                new SitewalkOnboardingItem
                {
                    // Recovery wording for the Z1 Wi-Fi button, paired with the Z1 Wi-Fi image.
                    Title = L.T("Connection failed"),
                    Text = L.T("Enable the camera Wi-Fi by pressing the Wi-Fi button. Afterwards a Wi-Fi icon should appear on the screen."),
                    ResourcePath = "Field.Resources.ThetaZ1_WiFi.png"
                },
                new SitewalkOnboardingItem
                {
                    Title = L.T("Connect manually"),
                    Text = L.T("Optionally, the camera can be connected manually through Wi-Fi settings. The Wi-Fi and password is named after the serial number and can found at the bottom of the camera."),
                    HintText = new FormattedString
                    {
                        Spans =
                        {
                            new Span
                            {
                                // Same span layout as the other hints.
                                Text = L.T("Example Wi-Fi name:") + Environment.NewLine,
                                FontAttributes = FontAttributes.Bold,
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(FormattedString))
                            },
                            new Span
                            {
                                Text = "THETAYR10100530.OSC" + Environment.NewLine,
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(FormattedString))
                            },
                            new Span
                            {
                                Text = Environment.NewLine
                            },
                            new Span
                            {
                                Text = L.T("Example Wi-Fi password:") + Environment.NewLine,
                                FontAttributes = FontAttributes.Bold,
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(FormattedString))
                            },
                            new Span
                            {
                                Text = "10100530" + Environment.NewLine,
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(FormattedString))
                            },
                            new Span
                            {
                                Text = Environment.NewLine
                            },
                            new Span
                            {
                                Text = L.T("Open Wi-Fi settings"),
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(FormattedString)),
                                TextColor = CalbedexColors.CalbedexGreen,
                                GestureRecognizers = { new TapGestureRecognizer{ Command = new ClickCommand(() => {
                                    // Same main-thread dispatch to
                                    // IOscNetworkClient.GoToWifiActivity as the other links.
                                    MainThread.BeginInvokeOnMainThread(() => {
                                        DependencyService.Get<IOscNetworkClient>().GoToWifiActivity();
                                    } );
                                }) } }
                            },
                        }
                    },
                    ResourcePath = "Field.Resources.ThetaZ1_SerialNumber_Cropped.png"
                }
            };
            return items;
        }
    }

    /// <summary>
    /// One onboarding page: a title, body text, an optional formatted hint and an image. Every
    /// setter raises a change notification so a page can be edited while it is bound.
    /// </summary>
    public class SitewalkOnboardingItem : ViewModelBase
    {

        string _Title;
        public string Title
        {
            get { return _Title; }
            set
            {
                _Title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        string _Text;
        public string Text
        {
            get { return _Text; }
            set
            {
                _Text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        /// <summary>
        /// Defaults to centered. None of the pages built above override it.
        /// </summary>
        TextAlignment _TextAlignment = TextAlignment.Center;
        public TextAlignment TextAlignment
        {
            get { return _TextAlignment; }
            set
            {
                _TextAlignment = value;
                OnPropertyChanged(nameof(TextAlignment));
            }
        }

        /// <summary>
        /// A plain string assigned here, as in the X mount page, becomes a single-span
        /// FormattedString through Xamarin.Forms' implicit conversion.
        /// </summary>
        FormattedString _HintText;
        public FormattedString HintText
        {
            get { return _HintText; }
            set
            {
                _HintText = value;
                OnPropertyChanged(nameof(HintText));
            }
        }

        string _ResourcePath;
        public string ResourcePath
        {
            get { return _ResourcePath; }
            set
            {
                _ResourcePath = value;
                // The notification names ImageSource, whose value is derived from this path, so a
                // bound image reloads when the path changes.
                OnPropertyChanged(nameof(ImageSource));
            }
        }

        public ImageSource ImageSource
        {
            get
            {
                // Creates a new source on every read by looking up an embedded resource with this
                // exact name. The path must equal the manifest resource name, such as
                // "Field.Resources.ThetaX_WiFi.png".
                return ImageSource.FromResource(ResourcePath);
            }
        }

    }
}
