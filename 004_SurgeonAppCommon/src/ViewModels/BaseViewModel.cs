/*
 * Base class for the app's view models. It holds the device, the shared log manager and the
 * navigation service, and publishes busy, loading and message state through BehaviorSubjects
 * exposed read-only via AsObservable. The constructor attaches connectivity handlers and the
 * finalizer detaches them. Subclasses extend both methods and override ConnectivityChanged to
 * react.
 */
using System;
using System.Windows;
using Lorlatro.Common.Interfaces;
using MvvmHelpers;
using Lorlatro.Common.Models;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using SurgeonApp.Common.Constants;
using Lorlatro.Common.Helpers;
using System.Threading;
using SurgeonApp.Common.Managers;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using SQLite;
using SurgeonApp.Common.Helpers;
using SurgeonApp.Common.Interfaces;

using Strings = SurgeonApp.Common.Constants.Strings;

namespace SurgeonApp.Common.ViewModels
{
	public class BaseViewModel : MvvmHelpers.BaseViewModel, ITitleProvider
	{
		#region Observables
		public IObservable<bool> IsBusyObservable()
		{
			return mIsBusySubject.AsObservable();
		}
		/// <summary>
		/// Subclasses push to this directly; unlike Loading and Message, no property setter here
		/// feeds it.
		/// </summary>
		protected BehaviorSubject<bool> mIsBusySubject = new BehaviorSubject<bool>(false);

		public IObservable<bool> LoadingObservable()
		{
			return mLoadingSubject.AsObservable();

		}

		protected BehaviorSubject<bool> mLoadingSubject = new BehaviorSubject<bool>(false);

		private bool loading;
		public virtual bool Loading
		{
			get { return loading; }
			set
			{
				// SetProperty returns true only when the value actually changed, so assigning an
				// equal value emits nothing.
				if (SetProperty(ref loading, value))
				{
					mLoadingSubject.OnNext(value);
				}
			}
		}

		public IObservable<string> MessageObservable()
		{
			return mMessageSubject.AsObservable();
		}

		protected BehaviorSubject<string> mMessageSubject = new BehaviorSubject<string>("");

		private string message;
		public virtual string Message
		{
			get { return message; }
			set
			{
				if (SetProperty(ref message, value))
				{
					mMessageSubject.OnNext(value);
				}
			}
		}

		public readonly INavigationService navigationService;
		protected readonly IDevice Device;
		protected readonly LogManager LogManagerShared = LogManager.Shared;

		#endregion

		protected CancellationTokenSource refreshDataTokenSource { get; set; }

		#region Constructor/Destructors

		public BaseViewModel(IDevice device)
		{
			// Assigned before AddEventHandlers, which dispatches to derived overrides before their
			// own constructor bodies run.
			this.Device = device ?? throw new ArgumentNullException("device");
			AddEventHandlers();
		}

		~BaseViewModel()
		{
			RemoveEventHandlers();
		}
		#endregion

		#region Virtual Properties and Methods

		public virtual String NavigationTitle
        {
			get
            {
				// Backed by the MvvmHelpers Title, so setting either one changes both.
				return Title;
            }
			set
            {
				Title = value;
            }
        }

		public bool CanConnectToAPI()
		{
			return ConnectivityHelper.CanConnectToAPI();
		}

		public virtual void AddEventHandlers()
		{
			CrossConnectivity.Current.ConnectivityChanged += ConnectivityChanged;
		}
		public virtual void RemoveEventHandlers()
		{
			CrossConnectivity.Current.ConnectivityChanged -= ConnectivityChanged;
		}

		/// <summary>
		/// Empty by default; derived classes override it to react to network changes.
		/// </summary>
		protected virtual void ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
		{

		}

		#endregion
	}
}
