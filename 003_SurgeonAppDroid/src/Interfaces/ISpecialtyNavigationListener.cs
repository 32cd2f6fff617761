/*
 * Callback receiving a chosen specialty Taxa together with its ViewType.
 */
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;

namespace SurgeonApp.Droid.Interfaces
{
	public interface ISpecialtyNavigationListener
	{
		void OnSpecialtySelected(Taxa specialty, ViewType viewType);
	}
}
