/*
 * Lets a screen supply the read-only key analytics records it under.
 */
namespace Lorlatro.Common.Interfaces
{
    public interface IAnalyticsScreen
    {
        string AnalyticsKey
        {
            get;
        }
    }
}
