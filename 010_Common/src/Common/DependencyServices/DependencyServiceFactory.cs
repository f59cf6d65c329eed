using Xamarin.Forms;

namespace Common.DependencyServices
{
    /// <summary>
    /// Hands out the platform implementations registered with Xamarin.Forms' DependencyService
    /// (each Android implementation carries an [assembly: Dependency] attribute). Each call asks
    /// DependencyService, which keeps one shared instance per interface.
    /// </summary>
    public static class DependencyServiceFactory
    {
        public static IAppUtils AppUtils => DependencyService.Get<IAppUtils>();

        public static IPhotoUtil PhotoUtil => DependencyService.Get<IPhotoUtil>();

        public static IFileSystem FileSystem => DependencyService.Get<IFileSystem>();

        public static IAppSettings AppSettings => DependencyService.Get<IAppSettings>();

        public static IDocument Document => DependencyService.Get<IDocument>();
    }
}
