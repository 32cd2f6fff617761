/*
 * Gives analytics an item's identifier and display title, both read-only.
 */
namespace Lorlatro.Common.Interfaces
{
    public interface IAnalyticsResource
    {
        string Id
        {
            get;
        }

		string DisplayTitle
		{
			get;
		}
    }
}
