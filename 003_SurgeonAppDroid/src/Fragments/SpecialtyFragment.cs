/*
 * Hosts a grouped asset list as a child fragment in specialtyListContainer. NewInstance packs the
 * view type and, when given, a Taxa serialized to JSON into the arguments. On first creation
 * OnViewCreated reads them back and adds the specialty variant of GroupedAssetListFragment when a
 * Taxa is present, or the plain view-all variant otherwise.
 */
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Newtonsoft.Json;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;
using SurgeonApp.Droid.Interfaces;

namespace SurgeonApp.Droid.Fragments
{
    public class SpecialtyFragment : Fragment, ITag
    {
        public string TAG => "SpecialtyFragment";

        protected int LayoutResource => Resource.Layout.fragment_content_specialty;


        public static SpecialtyFragment NewInstance(ViewType viewType, Taxa taxa)
        {
            SpecialtyFragment f = new SpecialtyFragment();
            Bundle arguments = new Bundle();
            arguments.PutInt(Constant.ARG_VIEW_TYPE, (int)viewType);
            if (taxa != null)
            {
                // A null taxa leaves the key absent, which OnViewCreated reads as no taxa.
                arguments.PutString(Constant.ARG_TAXA, JsonConvert.SerializeObject(taxa));
            }
            f.Arguments = arguments;
            return f;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(LayoutResource, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Only on first creation, because after a restore the child fragment manager brings
            // back the child itself and adding it again would be redundant.
            if (savedInstanceState == null)
            {
                // Falls back to Browse when no view type was stored.
                ViewType viewType = (ViewType)Arguments.GetInt(Constant.ARG_VIEW_TYPE, (int)ViewType.Browse);
                string taxaString = Arguments.GetString(Constant.ARG_TAXA);
                Taxa taxa = null;
                if (!string.IsNullOrEmpty(taxaString))
                {
                    taxa = JsonConvert.DeserializeObject<Taxa>(taxaString);
                }
                
                FragmentTransaction transaction = ChildFragmentManager.BeginTransaction();
                
                if (taxa != null)
                {
                    transaction.Replace(Resource.Id.specialtyListContainer, GroupedAssetListFragment.ViewAllSpecialtyInstance(taxa, viewType));
                }
                else
                {
                    transaction.Replace(Resource.Id.specialtyListContainer, GroupedAssetListFragment.ViewAllInstance(viewType));
                }
                transaction.Commit();
            }
        }
    }
}
