/*
 * Offers two ways to notify listeners: a replaying object stream built on a BehaviorSubject, and
 * two events for asset download status and displayed messages, each raised with a null sender.
 */
namespace SurgeonApp.Common.Managers {
    using System;
    using System.Reactive.Linq;
    using Lorlatro.Common.Interfaces;
    using System.Reactive.Subjects;
    using SurgeonApp.Common.Helpers;

    public class NotificationManager : ManagerBase<NotificationManager>
    {
        /// <summary>
        /// Seeded with null, so a new subscriber immediately gets the latest broadcast object, or
        /// null before any Broadcast call.
        /// </summary>
        protected BehaviorSubject<object> _subject = new BehaviorSubject<object>(null);

        public IObservable<object> Observable()
        {
            return _subject.AsObservable();
        }

        public void Broadcast(object o)
        {
            _subject.OnNext(o);
        }

		public event EventHandler<ResourceStatusChangedEventArgs> AssetDownloadStatusChanged;
		public void OnAssetDownloadStatusChanged(ResourceStatusChangedEventArgs args) {
			if (AssetDownloadStatusChanged != null) {
				AssetDownloadStatusChanged(null, args);
			}
        }

        public event EventHandler<MessageEventArgs> DisplayMessageNotification;
        public void OnDisplayMessage(MessageEventArgs args) {
            if (DisplayMessageNotification != null) {
                DisplayMessageNotification(null, args);
            }
        }

    }
}
