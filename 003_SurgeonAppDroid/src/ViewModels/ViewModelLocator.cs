/*
 * Registers the Android implementations of shared services in SimpleIoc so that ServiceLocator
 * lookups elsewhere resolve them; the logout job, for example, gets IAccountManager this way.
 * Shared creates one locator on first access. Its constructor performs the registrations, so it
 * must run before any of these services are resolved.
 */
using Lorlatro.Common.Interfaces;
using SurgeonApp.Common;
using SurgeonApp.Common.Helpers;
using SurgeonApp.Common.Interfaces;
using SurgeonApp.Common.Managers;
using SurgeonApp.Droid.Interfaces;
using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;

namespace SurgeonApp.Droid.ViewModels
{
    public class ViewModelLocator:SurgeonApp.Common.ViewModels.ViewModelLocator
    {
        static ViewModelLocator shared;
        /// <summary>
        /// Created on first access; later accesses return the same instance.
        /// </summary>
        public static ViewModelLocator Shared => shared ?? (shared = new ViewModelLocator());

        public ViewModelLocator ()
        {
            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<IDevice, AndroidDevice>();
            SimpleIoc.Default.Register<INavigationService, AndroidNavigationService>();
            SimpleIoc.Default.Register<IAccountManager, AccountManager>();
            SimpleIoc.Default.Register<IResourceLoader, ResourceLoader>();
            SimpleIoc.Default.Register<IApiParameters, ApiParameters>();
            // Factory registrations hand back the existing shared singletons instead of creating
            // new objects.
            SimpleIoc.Default.Register<IAnalytics>(() => AnalyticsTrackers.Shared);
            SimpleIoc.Default.Register<IDownloadManager>(() => DownloadManager.Shared);
            SimpleIoc.Default.Register<ILog>(() => LogManager.Shared);
            SimpleIoc.Default.Register<ILocalFileSystem, LocalFileSystem>();
            SimpleIoc.Default.Register<ISQLite, SQLiteClient>();
            // The app-update receiver runs its update script through this when offline.
            SimpleIoc.Default.Register<IAssetRepository>(() => new Lorlatro.Common.Databases.SurgeonApp.SyncRepository(new System.Threading.CancellationTokenSource()));
        }

        /// <summary>
        /// SimpleIoc returns the same default instance on each access.
        /// </summary>
        public MainViewModel Main => ServiceLocator.Current.GetInstance<MainViewModel>();
    }
}
