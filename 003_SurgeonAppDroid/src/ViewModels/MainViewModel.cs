/*
 * Empty view model, registered in the container and exposed as ViewModelLocator.Main.
 */
using GalaSoft.MvvmLight;

namespace SurgeonApp.Droid.ViewModels
{
    public class MainViewModel:ViewModelBase
    {
        public MainViewModel()
        {
        }
    }
}
