/*
 * Loads the taxon group sets for the current specialty into TaxonGroupSets. Assigning a different
 * Specialty starts a refresh, and so does a content build date change in Settings. Each refresh
 * cancels the previous token, fetches on a background task and applies the result on the UI
 * thread. A result that arrives after a newer refresh has started is dropped there.
 */
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Managers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace SurgeonApp.Common.ViewModels
{
    public class TaxonGroupViewModel : BaseViewModel
    {
        readonly EventHandler contentBuildDateChangedEventHandler;

        /// <summary>
        /// Assigning the same value does nothing. A different value, including null, is stored and
        /// RefreshData runs; RefreshData returns early on null.
        /// </summary>
        public Taxa Specialty
        {
            get
            {
                return specialty;
            }
            set
            {
                if (specialty != value)
                {
                    specialty = value;
                    RefreshData();
                }
            }
        }
        Taxa specialty;

        /// <summary>
        /// Reads AssetManager.Shared on first use and caches it.
        /// </summary>
        AssetManager assetManager
        {
            get
            {
                if (_assetManager == null)
                {
                    _assetManager = AssetManager.Shared;
                }

                return _assetManager;
            }
        }

        AssetManager _assetManager;
        public List<TaxonGroup> ProcedureTaxonGroups = new List<TaxonGroup>();

        /// <summary>
        /// The getter never returns null. A missing or null-assigned list is replaced by a new
        /// empty list when read.
        /// </summary>
        public List<TaxonGroupSet> TaxonGroupSets
        {
            get
            {
                if (taxonGroupSets == null)
                {
                    taxonGroupSets = new List<TaxonGroupSet>();
                }
                return taxonGroupSets;
            }
            set
            {
                SetProperty(ref taxonGroupSets, value, "TaxonGroupSets");
            }
        }
        List<TaxonGroupSet> taxonGroupSets;

        public TaxonGroupViewModel(IDevice device)
        : base(device)
        {
            Icon = Icons.BrowseIcon;

            contentBuildDateChangedEventHandler = (object sender, EventArgs e) =>
            {
                RefreshData();
            };
            // The handler instance is kept so that RemoveEventHandlers and the finalizer can
            // remove this same delegate.
            Settings.ContentBuildDateChanged += contentBuildDateChangedEventHandler;
        }

        ~TaxonGroupViewModel()
        {
            Settings.ContentBuildDateChanged -= contentBuildDateChangedEventHandler;
        }

        public override void RemoveEventHandlers()
        {
            base.RemoveEventHandlers();
            Settings.ContentBuildDateChanged -= contentBuildDateChangedEventHandler;
        }

        /// <summary>
        /// Reads Specialty.Title, so it requires Specialty to be set.
        /// </summary>
        public override string NavigationTitle
        {
            get
            {
                return Specialty.Title;
            }
        }

        public void RefreshData()
        {
            if (Specialty == null)
            {
                return;
            }
            Device.InvokeOnUiThread(() =>
            {
                IsBusy = true;
            });
            

            // Cancelling here marks any earlier refresh as stale. Its UI callback checks the token
            // and skips applying its result.
            refreshDataTokenSource?.Cancel();
            refreshDataTokenSource = new CancellationTokenSource();

            CancellationToken token = refreshDataTokenSource.Token;

            Task.Run(async () =>
            {
                token.ThrowIfCancellationRequested();
                try
                {
                    // Specialty is read when the task runs, so a value assigned after the refresh
                    // started is the one fetched.
                    AsyncResponse<IList<TaxonGroupSet>> response = await assetManager.GetTaxonGroupSetsAsync(Specialty).ConfigureAwait(false);

                    // On an error or an empty result the previous groups remain.
                    if (!response.HasError && response.ResponseObject != null && response.ResponseObject.Count > 0)
                    {
                        Device.InvokeOnUiThread(() =>
                        {
                            // A stale callback returns without clearing IsBusy. The newer refresh
                            // is left to clear it.
                            if (token.IsCancellationRequested)
                            {
                                return;
                            }
                            // The as cast gives null if the manager returns some other IList
                            // implementation, and the getter then turns that into an empty list.
                            TaxonGroupSets = response.ResponseObject as List<TaxonGroupSet>;
                            IsBusy = false;
                        });
                    }
                    else
                    {
                        Device.InvokeOnUiThread(() =>
                        {
                            IsBusy = false;
                        });
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are only written to debug output, and IsBusy is not reset on this
                    // path.
                    Debug.WriteLine(ex);
                }
            }, token);

        }
    }
}
