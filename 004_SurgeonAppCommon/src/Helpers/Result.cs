/*
 * Outcome codes with explicit values: Ok is -1, Canceled 0, FirstUser 1.
 */
namespace SurgeonApp.Common.Helpers
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1,
    }
}
