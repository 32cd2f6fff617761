/*
 * Exposes a command, built in the constructor, whose only action is navigationService.GoBack(),
 * plus a plain Parameter string; both have public setters, so callers can replace them.
 */
using Lorlatro.Common.Interfaces;
using SurgeonApp.Common.Helpers;
using System.Windows.Input;

namespace SurgeonApp.Common.ViewModels
{
    public class CreateAccountViewModel : BaseViewModel
    {
        public CreateAccountViewModel(IDevice device) : base(device)
        {
            CreateAccountCommand = new RelayCommand(
            () =>
            {
                navigationService.GoBack();
            });

        }

        public ICommand CreateAccountCommand { get; set; }

        public string Parameter { get; set; }
    }
}
