/*
 * Registers the shared services with Autofac. Each type in the list is registered as all of the
 * interfaces it implements, with Autofac's default lifetime of a new instance per resolve.
 * SyncManager is handled differently: one instance is created when the module loads and is
 * registered as a singleton.
 */
using Lorlatro.Common;
using Lorlatro.Common.Databases.SurgeonApp;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Autofac;
using Autofac.Extras.CommonServiceLocator;
using CommonServiceLocator;
using SurgeonApp.Common.Interfaces;
using SurgeonApp.Common.Managers;
using System;
using Plugin.Connectivity.Abstractions;

namespace SurgeonApp.Common.Helpers
{
	public class CrossPlatformModule : Module
	{
		protected override void Load(ContainerBuilder builder)
		{
			var list = new Type[]
				{
					typeof(IReadOnlyAssetRepository),
					typeof(Repository),
					typeof(IDownloadRepository),
					typeof(DownloadRepository),
					typeof(ISupportRepository),
					typeof(SupportRepository),
					typeof(IAccountManager),
					typeof(AccountManager),
					typeof(IApiParameters),
					typeof(ApiParameters),
					typeof(IAssetManager),
					typeof(AssetManager),
					typeof(IDownloadManager),
					typeof(DownloadManager),
					typeof(IFavoritesManager),
					typeof(FavoritesManager),
					typeof(ILog),
					typeof(LogManager),
					typeof(IResourceLoader),
					typeof(ResourceLoader),
					typeof(ISearchManager),
                    typeof(SearchManager)
				};

			// Resolving an interface returns the listed class that implements it, for example
			// IAssetManager resolves to AssetManager.
			builder.RegisterTypes(list).AsImplementedInterfaces();


			// The instance is created here, so every consumer that resolves any of SyncManager's
			// interfaces shares this one object.
			SyncManager syncManager = new SyncManager();
			// Register Singleton
			builder.RegisterInstance(syncManager).AsImplementedInterfaces().SingleInstance();
		}
	}
}
