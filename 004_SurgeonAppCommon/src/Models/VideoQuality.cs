namespace SurgeonApp.Common.Models
{
    /// <summary>
    /// A video rendition the user can choose; Id is the rendition id stored in Settings.VideoQuality
    /// and sent with video requests, Name the label shown.
    /// </summary>
    public class VideoQuality
    {
        public string Id { get; set; }

        public string Name { get; set; }

        /// <summary>Lists show a quality by its name.</summary>
        public override string ToString() => Name;
    }
}
