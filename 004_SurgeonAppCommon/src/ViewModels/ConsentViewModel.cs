/*
 * Drives the consent-form screen; the form URL stored in Settings doubles as the pending-consent
 * flag, so a non-empty URL means consent is still needed and clearing it records consent. The
 * logout command signs out through the account manager.
 */
using System.Text;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using CommonServiceLocator;
using SurgeonApp.Common.Helpers;
using SurgeonApp.Common.Interfaces;
using Lorlatro.Common.Helpers;

namespace SurgeonApp.Common.ViewModels
{
    public class ConsentViewModel : BaseViewModel{
        private readonly IAccountManager accountService;
        private RelayCommand logoutCommand;
        public ConsentViewModel(IAccountManager accountService, IDevice device) : base(device){
            NavigationTitle = Device.GetString("CONSENT_FORM_TITLE");
            this.accountService = accountService;
            mLoadingSubject.OnNext(true);
        }

        public bool UserNeedsToGiveConsent() {
            // A null URL is not equal to string.Empty, so null also counts as needing consent.
            return Settings.ConsentFormUrl != string.Empty;
        } 

        public string ConsentURL {
            get { return Settings.ConsentFormUrl; }
        }

        public void HasGivenConsent() {
            Settings.ConsentFormUrl = "";
        }

        public RelayCommand LogoutCommand {
            get { return logoutCommand ?? (logoutCommand = new RelayCommand(() => accountService.SignOut()));  }
        }
    }
}
