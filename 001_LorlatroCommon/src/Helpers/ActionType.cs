/*
 * Names actions on an item; values run contiguously from 0 through 8.
 */
namespace Lorlatro.Common.Helpers
{
	public enum ActionType
	{
		Clicked,

		Deleted,

		Download,

        LongClick,

        Share,

        None,

        Close,

        FailSafe = 7,

        Secondary = 8
	}
}
