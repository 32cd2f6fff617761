/*
 * Builds the Autofac container and installs it as the CommonServiceLocator provider.
 * RegisterServices uses the supplied fake module only when registerFakes is true and a module is
 * given, and otherwise uses CrossPlatformModule. It then adds ViewModelsModule, builds the
 * container, applies any extra registrations, and finally sets the locator. It has to run before
 * any code reads ServiceLocator.Current, such as the static members in Utilities.
 */
using System;
using CommonServiceLocator;
using Autofac;
using Autofac.Extras.CommonServiceLocator;
using SurgeonApp.Common;
using SurgeonApp.Common.ViewModels;

namespace SurgeonApp.Common.Helpers
{
	public class ViewModelLocator
	{
		/// <summary>
		/// Holds the most recently built container, and each RegisterServices call replaces it.
		/// </summary>
		public static IContainer container;


		public static void RegisterServices(ContainerBuilder registrations = null, bool registerFakes = false, Module fakeServiceModule = null)
		{
			var builder = new ContainerBuilder();
			if(registerFakes && fakeServiceModule != null)
			{
				builder.RegisterModule(fakeServiceModule);
			}
            else
			{
				builder.RegisterModule<CrossPlatformModule>();
			}
			builder.RegisterModule<ViewModelsModule>();

			try
			{
				container = builder.Build();

				// Extra registrations are added to the already built container before the locator
				// is published, so they are visible to the first resolve.
				registrations?.Update(container);

				// The provider wraps this container, so ServiceLocator.Current resolves from
				// whatever has been registered so far.
				ServiceLocator.SetLocatorProvider(() => new AutofacServiceLocator(container));
			}
			catch (Exception e)
			{
				throw e;
			}
		}


	}

	public class ViewModelsModule : Module
	{
		/// <summary>
		/// Each view model is registered as its own concrete type with no interface mapping, so it
		/// must be resolved by that class, with a new instance each time.
		/// </summary>
		protected override void Load(ContainerBuilder builder)
		{
			builder.RegisterType<AssetBaseViewModel>();
			builder.RegisterType<AssetDetailViewModel>();
			builder.RegisterType<AuthorizedViewModel>();
			builder.RegisterType<BrowseSpecialtyViewModel>();
			builder.RegisterType<ChangePasswordViewModel>();
			builder.RegisterType<CollectionDetailViewModel>();
			builder.RegisterType<CollectionListViewModel>();
			builder.RegisterType<ContentUpdateViewModel>();
			builder.RegisterType<CreateAccountViewModel>();
			builder.RegisterType<DiscoverViewModel>();
			builder.RegisterType<DownloadsViewModel>();
			builder.RegisterType<FavoritesViewModel>();
			builder.RegisterType<FilterListViewModel>();
			builder.RegisterType<ForgotPasswordViewModel>();
			builder.RegisterType<LoginViewModel>();
			builder.RegisterType<PrivacyViewModel>();
			builder.RegisterType<SearchViewModel>();
			builder.RegisterType<SearchResultsViewModel>();
			builder.RegisterType<SearchSuggestionsViewModel>();
			builder.RegisterType<SettingsViewModel>();
			builder.RegisterType<StartPageViewModel>();
			builder.RegisterType<TaxaAssetListViewModel>();
			builder.RegisterType<TaxaViewModel>();
			builder.RegisterType<TaxonGroupViewModel>();
			builder.RegisterType<UnAuthorizedViewModel>();
			builder.RegisterType<VideoQualityViewModel>();
			builder.RegisterType<ViewAllAssetListViewModel>();
			builder.RegisterType<ViewAllWhatsNewViewModel>();
			builder.RegisterType<ViewAllAssetsByAssetTypeViewModel>();
			builder.RegisterType<ViewAllAssetsByAssetTypesViewModel>();
			builder.RegisterType<ViewAllAssetsByFileTypeViewModel>();
			builder.RegisterType<AssetDetailViewModel>();
		}
	}

}
