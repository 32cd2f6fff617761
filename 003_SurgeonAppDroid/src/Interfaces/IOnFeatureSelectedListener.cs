/*
 * Callback for opening the display of a selected feature.
 */
using Lorlatro.Common.Models;

namespace SurgeonApp.Droid.Interfaces
{
    public interface IOnFeatureSelectedListener
    {
        void OnDisplayFeatureSelected(Feature feature);
    }
}
