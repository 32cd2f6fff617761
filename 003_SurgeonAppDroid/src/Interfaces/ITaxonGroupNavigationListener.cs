/*
 * Callback for a chosen TaxonGroup and specialty; an omitted viewType becomes ViewType.FOLLOWING.
 */
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;

namespace SurgeonApp.Droid.Interfaces
{
	public interface ITaxonGroupNavigationListener
	{
		void OnTaxonGroupSelected(TaxonGroup taxonGroup, Taxa specialty, ViewType viewType = ViewType.FOLLOWING);
	}
}
