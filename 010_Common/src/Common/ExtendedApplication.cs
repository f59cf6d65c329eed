using System;
using Xamarin.Forms;

namespace Common
{
    /// <summary>
    /// The app's base: tells whether it is in the foreground and raises <see cref="StateChanged"/>
    /// as it starts, goes to sleep (and so to the background) and resumes.
    /// </summary>
    public class ExtendedApplication : Application
    {
        public event EventHandler<AppState> StateChanged;

        public bool IsAppInForeground { get; private set; }

        /// <summary>
        /// The app-wide resources: the converters that views built on their own (the dashboard
        /// cards) name in their XAML without declaring them.
        /// </summary>
        public ExtendedApplication()
        {
            Resources = new ResourceDictionary
            {
                { "Inverter", new Converters.NegateBooleanConverter() },
                { "LanguageConverter", new Utilities.LanguageConverter() },
            };
        }

        protected override void OnStart()
        {
            base.OnStart();
            IsAppInForeground = true;
            StateChanged?.Invoke(this, AppState.Start);
        }

        protected override void OnSleep()
        {
            base.OnSleep();
            IsAppInForeground = false;
            StateChanged?.Invoke(this, AppState.Sleep);
            StateChanged?.Invoke(this, AppState.Background);
        }

        protected override void OnResume()
        {
            base.OnResume();
            IsAppInForeground = true;
            StateChanged?.Invoke(this, AppState.Resume);
        }
    }
}
