/*
 * Exposes an OldPassword value that is stored in the headerText field and raises change
 * notification under its own name through SetProperty, plus a settable CreateAccountCommand for
 * binding.
 */
using Lorlatro.Common.Interfaces;
using System.Windows.Input;

namespace SurgeonApp.Common.ViewModels
{
    public class ChangePasswordViewModel : BaseViewModel
    {
        public const string HeaderTextPropertyName = "HeaderText";
        private string headerText = string.Empty;

        public ChangePasswordViewModel(IDevice device) : base(device)
        {
        }

        public ICommand CreateAccountCommand { get; set; }

        public string OldPassword
        {
            get { return headerText; }
            set
            {
                SetProperty(ref headerText, value, nameof(OldPassword));
            }
        }
    }
}
