using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace SurgeonApp.Common.ViewModels
{
    /// <summary>
    /// Video quality view model.
    /// </summary>
    public class VideoQualityViewModel : BaseViewModel
    {
        /// <summary>
        /// Selected index.
        /// </summary>
        /// <value>The selected index.</value>
        public int SelectedIndex
        {
            get
            {
                // Returns -1 when the saved setting matched no quality, and throws if
                // SelectedVideoQuality is null.
                return VideoQualities.FindIndex(v => v.Id == SelectedVideoQuality.Id);
            }
        }

        /// <summary>
        /// Gets the video qualities.
        /// </summary>
        /// <value>The video qualities.</value>
        public List<VideoQuality> VideoQualities
        {
            get
            {
                // A new list is built on every get, so items are matched by Id, not by reference.
                return SurgeonApp.Common.Constants.Lists.VideoQualities();
            }
        }

        readonly VideoQuality previousVideoQuality;
        VideoQuality selectedVideoQuality;

        /// <summary>
        /// Gets the navigation title.
        /// </summary>
        /// <value>The navigation title.</value>
        public override string NavigationTitle
        {
            get
            {
                return Device.GetString("VIDEO_QUALITY");
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SurgeonApp.Common.ViewModels.VideoQualityViewModel"/> class.
        /// </summary>
        /// <param name="device">Device.</param>
        public VideoQualityViewModel(IDevice device)
        : base(device)
        {
            // FirstOrDefault gives null when the saved Id is not in the list.
            previousVideoQuality = Constants.Lists.VideoQualities().FirstOrDefault(v => v.Id == Settings.VideoQuality);
            selectedVideoQuality = previousVideoQuality;
        }

        /// <summary>
        /// Gets or sets the selected video quality.
        /// </summary>
        /// <value>The selected video quality.</value>
        public VideoQuality SelectedVideoQuality
        {
            get { return selectedVideoQuality; }
            set
            {
                // The setting is saved only when the value really changes; a null value would
                // throw on value.Id.
                if (SetProperty(ref selectedVideoQuality, value, "SelectedVideoQuality"))
                {
                    Settings.VideoQuality = value.Id;
                }
            }
        }
    }
}
