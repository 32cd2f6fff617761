/*
 * Loads the list of specialty taxa shown under the browse title and keeps it current. RefreshData
 * cancels any earlier run's token and starts a background fetch through the shared AssetManager.
 * The result and the busy flag are pushed back through Device.InvokeOnUiThread. The constructor
 * subscribes RefreshData to Settings.ContentBuildDateChanged, so every change of the content build
 * date starts a new fetch. RemoveEventHandlers and the finalizer remove that subscription.
 */
using System;
using System.Linq;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Constants;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Lorlatro.Common.Helpers;
using SurgeonApp.Common.Managers;

namespace SurgeonApp.Common.ViewModels
{
    public class BrowseSpecialtyViewModel : BaseViewModel
    {
        #region Private Fields

        /// <summary>
        /// Null until first read or assignment; the Specialties getter replaces null with an empty
        /// list, so bindings never see null.
        /// </summary>
        List<Taxa> specialties = null;
        /// <summary>
        /// Kept in a field because removing a lambda from an event needs the same delegate instance
        /// that was added.
        /// </summary>
        System.EventHandler contentBuildDateChangedEventHandler;

        #endregion

        public List<Taxa> Specialties
        {
            get
            {
                if(specialties == null)
                    specialties = new List<Taxa>();

                return specialties;
            }
            set
            {
                SetProperty(ref specialties, value, nameof(Specialties));
            }
        }

        #region Constructors

        public BrowseSpecialtyViewModel(IDevice device) : base(device)
        {
            Icon = Icons.BrowseIcon;

            contentBuildDateChangedEventHandler = new System.EventHandler((sender, e) => {
                RefreshData();
            });
            Settings.ContentBuildDateChanged += contentBuildDateChangedEventHandler;
        }

        ~BrowseSpecialtyViewModel()
        {
            Settings.ContentBuildDateChanged -= contentBuildDateChangedEventHandler;
        }

        public override void RemoveEventHandlers()
        {
            base.RemoveEventHandlers();
            Settings.ContentBuildDateChanged -= contentBuildDateChangedEventHandler;
        }
        #endregion

        #region Properties

        public override string NavigationTitle
        {
            get { return Device.GetString("BROWSE_LIBRARY"); }
        }
        #endregion

        private AssetManager _assetManager;

        /// <summary>
        /// Resolves AssetManager.Shared on first use and keeps that reference for the life of this
        /// view model.
        /// </summary>
        private AssetManager assetManager
        {
            get
            {
                if (_assetManager == null)
                    _assetManager = AssetManager.Shared;

                return _assetManager;
            }
        }
        #region Public Methods

        public void RefreshData()
        {
            // IsBusy is reset once the fetch ends, whatever its result; a cancel before the fetch
            // begins leaves it true.
            Device.InvokeOnUiThread(() => IsBusy = true);

            // Cancelling only stops a run that has not yet reached the token check; a fetch
            // already awaiting GetSpecialtiesAsync carries on and can still assign Specialties.
            if(refreshDataTokenSource != null)
            {
                refreshDataTokenSource.Cancel();
            }

            refreshDataTokenSource = new CancellationTokenSource();

            var token = refreshDataTokenSource.Token;

            // Throw an exception back to the Task after the CancellationToken has been Cancelled.
            Task.Run(async () =>
                {
                    token.ThrowIfCancellationRequested();

                    try
                    {
                        var response = await assetManager.GetSpecialtiesAsync();

                        if (!response.HasError)
                        {

                            if(response.ResponseObject != null)
                            {
                                // A null or empty response leaves the previous Specialties
                                // untouched. If ResponseObject is not a List<Taxa>, the as cast
                                // yields null and the getter then hands out a fresh empty list.
                                if (response.ResponseObject.Count() > 0)
                                {
                                    Device.InvokeOnUiThread(() =>
                                    {
                                        Specialties = response.ResponseObject as List<Taxa>;
                                        IsBusy = false;
                                    });
                                }
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Debug.WriteLine(ex);
                    }
                    finally
                    {
                        Device.InvokeOnUiThread(() => IsBusy = false);
                    }

                }, token);
        }
        #endregion

      
    }
}
