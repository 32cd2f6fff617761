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

        /// <summary>Each list of qualities is built anew, so two qualities are the same by Id.</summary>
        public override bool Equals(object obj) => obj is VideoQuality other && other.Id == Id;

        public override int GetHashCode() => Id?.GetHashCode() ?? 0;

        public static bool operator ==(VideoQuality a, VideoQuality b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(VideoQuality a, VideoQuality b) => !(a == b);
    }
}
