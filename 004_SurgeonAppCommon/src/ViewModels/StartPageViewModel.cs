/*
 * Answers the start-up checks: whether the user is signed in, has accepted the terms and has given
 * consent, and whether the stored content still matches the app's content version and locale. It
 * also offers a logout command. Every answer is read from Settings or the account manager on each
 * call, with nothing cached.
 */
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using GalaSoft.MvvmLight.Command;
using SurgeonApp.Common.Interfaces;

namespace SurgeonApp.Common.ViewModels
{
    public class StartPageViewModel
    {
        private readonly IAccountManager accountService;
        private readonly IAnalytics analytics;

        public StartPageViewModel(IAccountManager accountService, IAnalytics analytics)
        {
            this.accountService = accountService;
            this.analytics = analytics;
        }

        public bool IsLoggedIn()
        {
            return accountService.IsLoggedIn();
        }

        public bool HasUserAcceptedTerms()
        {
            return Settings.AcceptedTerms;
        }

        public void SetUserHasAcceptedTerms()
        {
            Settings.AcceptedTerms = true;
        }

        public bool HasUserGivenConsent()
        {
            return Settings.ConsentFormUrl == string.Empty;//If variable is clear, the user gave consent.
        }

        public bool IsContentValid 
        {
            get {
                // Content is valid only when the version is unchanged, the locale is unchanged and
                // a build date exists. A locale that differs from the database content locale
                // makes this false even with a build date set.
                return !(HasContentVersionChanged() || HasLocaleChanged()) && Settings.ContentBuildDate != null;
            }
        }

        RelayCommand logoutCommand;
        /// <summary>
        /// Built once on first access and calls SignOut directly when run.
        /// </summary>
        public RelayCommand LogoutCommand => logoutCommand ?? (logoutCommand = new RelayCommand(() => accountService.SignOut()));

        public bool HasLocaleChanged()
        {
            return Settings.Locale != Settings.DatabaseContentLocale;
        }

        public bool HasContentVersionChanged()
        {
            return Settings.ContentVersion != Settings.ContentBuildVersion;
        }
    }
}
