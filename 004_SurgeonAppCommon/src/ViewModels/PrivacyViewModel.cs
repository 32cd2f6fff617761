using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using CommonServiceLocator;

namespace SurgeonApp.Common.ViewModels
{
    /// <summary>
    /// Privacy view model.
    /// </summary>
    public class PrivacyViewModel : BaseViewModel
    {
        //Dependency Injection Test
        public bool TestOfIOC;

        /// <summary>
        /// Gets or sets the USAGE_TRACKING_DISCLAIMER.
        /// </summary>
        /// <value>The USAGE_TRACKING_DISCLAIMER.</value>
        public string USAGE_TRACKING_DISCLAIMER { get; set; }

        /// <summary>
        /// Gets or sets the USAGE_TRACKING.
        /// </summary>
        /// <value>The USAGE_TRACKING.</value>
        public string USAGE_TRACKING { get; set; }

        /// <summary>
        /// Gets or sets the PRIVACY.
        /// </summary>
        /// <value>The PRIVACY.</value>
        public string PRIVACY { get; set; }

        /// <summary>
        /// Saves the choice and turns the analytics service on or off, so the two stay in step.
        /// </summary>
        public bool AllowTracking
        {
            get => Settings.AllowTraking;
            set
            {
                Settings.AllowTraking = value;
                ServiceLocator.Current.GetInstance<IAnalytics>().SetEnabled(value);
            }
        }

        public PrivacyViewModel(IDevice device)
        : base(device)
        {
            NavigationTitle = Device.GetString("PRIVACY");
        }
    }
}
