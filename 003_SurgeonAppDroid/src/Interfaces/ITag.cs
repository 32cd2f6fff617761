namespace SurgeonApp.Droid.Interfaces
{
    /// <summary>
    /// All of the view fragments need a TAG variable, this just enforces that
    /// </summary>
    public interface ITag
    {
        /// <summary>
        /// Each screen exposes an identifying tag through this property.
        /// </summary>
        string TAG { get; }
    }
}
