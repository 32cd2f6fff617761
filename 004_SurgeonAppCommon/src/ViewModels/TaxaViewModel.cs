/*
 * Loads the list of taxa for a chosen specialty and taxon group and shows it in Taxas.
 * SetTaxaAndTaxonGroup stores both values, sets the title and starts the first load. A content
 * build date change in Settings loads the list again. Each refresh cancels the previous token,
 * runs the request on a background task and applies the result on the UI thread. An empty result
 * is replaced by a single placeholder entry.
 */
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Managers;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SurgeonApp.Common.ViewModels
{
    public class TaxaViewModel : BaseViewModel
    {
        /// <summary>
        /// Kept in a field so that the same delegate instance can be removed in RemoveEventHandlers
        /// or the finalizer.
        /// </summary>
        readonly EventHandler contentBuildDateChangedEventHandler;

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

        public List<Taxa> Taxas
        {
            get
            {
                return taxas;
            }
            set
            {
                SetProperty(ref taxas, value, "Taxas");
            }
        }
        List<Taxa> taxas = new List<Taxa>();

        Taxa specialty;
        TaxonGroup taxonGroup;

        public TaxaViewModel(IDevice device)
        : base(device)
        {
            Icon = Icons.BrowseIcon;

            contentBuildDateChangedEventHandler = (object sender, EventArgs e) =>
            {
                RefreshData();
            };
            Settings.ContentBuildDateChanged += contentBuildDateChangedEventHandler;
        }

        /// <summary>
        /// Detaches the handler if RemoveEventHandlers was not called.
        /// </summary>
        ~TaxaViewModel()
        {
            Settings.ContentBuildDateChanged -= contentBuildDateChangedEventHandler;
        }

        public override void RemoveEventHandlers()
        {
            base.RemoveEventHandlers();
            Settings.ContentBuildDateChanged -= contentBuildDateChangedEventHandler;
        }

        /// <summary>
        /// Both arguments must be non-null, since their Title and Label are read. A specialty
        /// titled "A" with a group labelled "B" gives the title "A B".
        /// </summary>
        public void SetTaxaAndTaxonGroup(Taxa specialty, TaxonGroup taxonGroup)
        {
            this.specialty = specialty;
            this.taxonGroup = taxonGroup;

            Title = specialty.Title + " " + taxonGroup.Label;

            RefreshData();
        }

        /// <summary>
        /// Does nothing until both values are set, so a build date change before
        /// SetTaxaAndTaxonGroup is ignored.
        /// </summary>
        public void RefreshData()
        {
            if (specialty == null || taxonGroup == null)
            {
                return;
            }
            Device.InvokeOnUiThread(() =>
            {
                IsBusy = true;
            });
            // Cancelling the previous source stops a queued refresh from starting. If the token is
            // already cancelled when Task.Run schedules the task, the delegate does not run.
            refreshDataTokenSource?.Cancel();

            refreshDataTokenSource = new CancellationTokenSource();

            CancellationToken token = refreshDataTokenSource.Token;

            Task.Run(async () =>
            {
                token.ThrowIfCancellationRequested();

                try
                {
                    AsyncResponse<IList<Taxa>> response = await assetManager.GetTaxasAsync(specialty, taxonGroup).ConfigureAwait(false);

                    if (!response.HasError)
                    {
                        Device.InvokeOnUiThread(() =>
                        {
                            // A null or empty result becomes one placeholder row showing the
                            // localized no-results text.
                            if (response.ResponseObject == null || response.ResponseObject.Count < 1)
                            {
                                Taxas = new List<Taxa>()
                                {
                                    new Taxa()
                                    {
                                        Title = Device.GetString("NO_RESULTS_FOUND"),
                                        Id = "unknwon"
                                    }
                                };
                            }
                            else
                            {
                                // The as cast gives null if the manager returns some other IList
                                // implementation.
                                Taxas = response.ResponseObject as List<Taxa>;
                            }
                            // An error response resets IsBusy in the branch below.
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
                    System.Diagnostics.Debug.WriteLine(ex);
                }
            }, token);

        }
    }
}
