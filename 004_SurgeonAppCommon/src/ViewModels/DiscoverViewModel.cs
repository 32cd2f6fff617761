/*
 * Backs the Discover screen by loading seven independent content sections and publishing each one
 * through its own set of BehaviorSubjects. The sections are what's new with its featured item,
 * WPSATA features, SOS research, latest videos, technique guides, patient education animations,
 * and quick-link sales resources. Each section has a busy flag, an empty flag, an items subject
 * and, for most, a view-more flag, which views read through the observable getters. RefreshData
 * starts a refresh only when none is running, and refreshData fans out one loader per section and
 * awaits them together. Each loader raises its busy flag, queries AssetManager.Shared, pushes its
 * flags, publishes items only when there are some, and clears busy in a finally block.
 */
using System;
using System.Threading.Tasks;
using System.Reactive.Subjects;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Managers;

namespace SurgeonApp.Common.ViewModels
{
    public class DiscoverViewModel : BaseListViewModel<AssetGroup>
    {
        /// <summary>
        /// Holds the refresh in flight; both RefreshData overloads hand back this task until it
        /// completes, so concurrent callers share one load.
        /// </summary>
        private Task refreshTask;
        /// <summary>
        /// Set from the quick-link settings title during a full refresh; it is left unchanged when
        /// those settings are absent.
        /// </summary>
        public string QuickLinkSectionName { get; private set; }

        /// <summary>
        /// Patient education animation section state; its empty flag starts false, so subscribers
        /// see a non-empty state until the first load reports otherwise.
        /// </summary>
        protected BehaviorSubject<bool> mIsPatientEducationAnimationBusy = new BehaviorSubject<bool>(false);
        protected BehaviorSubject<bool> mIsPatientEducationAnimationItemsEmptySubject = new BehaviorSubject<bool>(false);
        /// <summary>
        /// Like the other item subjects, this starts null and only receives a value when a load
        /// returns items, so an empty result leaves the previously published list in place.
        /// </summary>
        protected BehaviorSubject<IEnumerable<AssetItem>> mPatientEducationAnimationItemsSubject { get; private set; } = new BehaviorSubject<IEnumerable<AssetItem>>(null);
        protected BehaviorSubject<bool> mShowPatientEducationListViewViewMoreSubject = new BehaviorSubject<bool>(false);
        /// <summary>
        /// Each getter wraps its subject with AsObservable, so subscribers can read values but
        /// cannot push new ones; being BehaviorSubjects, they replay the latest value to each new
        /// subscriber.
        /// </summary>
        public IObservable<bool> PatientEducationAnimationBusy()
        {
            return mIsPatientEducationAnimationBusy.AsObservable();
        }
        public IObservable<bool> IsPatientEducationAnimationItemsEmptyObservable()
        {
            return mIsPatientEducationAnimationItemsEmptySubject.AsObservable();
        }
        public IObservable<IEnumerable<AssetItem>> PatientEducationAnimationItemsObservable()
        {
            return mPatientEducationAnimationItemsSubject.AsObservable();
        }
        public IObservable<bool> ShowPatientEducationListViewMoreObservable()
        {
            return mShowPatientEducationListViewViewMoreSubject.AsObservable();
        }

        /// <summary>
        /// Technique guide section state; its empty flag also starts false rather than true.
        /// </summary>
        protected BehaviorSubject<bool> mIsTechniqeGuidesBusy = new BehaviorSubject<bool>(false);
        protected BehaviorSubject<bool> mIsTechniqeGuideItemsEmptySubject = new BehaviorSubject<bool>(false);
        protected BehaviorSubject<IEnumerable<AssetItem>> mTechniqeGuideItemsSubject { get; private set; } = new BehaviorSubject<IEnumerable<AssetItem>>(null);
        protected BehaviorSubject<bool> mShowTechniqueGuideListViewViewMoreSubject = new BehaviorSubject<bool>(false);

        public IObservable<bool> IsTechniqeGuidesBusy()
        {
            return mIsTechniqeGuidesBusy.AsObservable();
        }
        public IObservable<bool> IsTechniqeGuideItemsEmptyObservable()
        {
            return mIsTechniqeGuideItemsEmptySubject.AsObservable();
        }
        public IObservable<IEnumerable<AssetItem>> TechniqeGuideItemsObservable()
        {
            return mTechniqeGuideItemsSubject.AsObservable();
        }
        public IObservable<bool> ShowTechniqueGuideListViewMoreObservable()
        {
            return mShowTechniqueGuideListViewViewMoreSubject.AsObservable();
        }

        /// <summary>
        /// Quick-link sales resource section; the empty flag starts true and is pushed true again
        /// on a full refresh when no quick-link settings exist.
        /// </summary>
        protected BehaviorSubject<bool> mIsSalesResourcesBusy = new BehaviorSubject<bool>(false);
        protected BehaviorSubject<bool> mIsSalesResourceSectionItemEmptySubject = new BehaviorSubject<bool>(true);
        protected BehaviorSubject<IEnumerable<SalesResourceSectionItem>> mSalesResourceSectionItemSubject { get; private set; } = new BehaviorSubject<IEnumerable<SalesResourceSectionItem>>(null);
        protected BehaviorSubject<bool> mShowSalesResourceListViewViewMoreSubject = new BehaviorSubject<bool>(false);

        public IObservable<bool> IsSalesResourcesBusy()
        {
            return mIsSalesResourcesBusy.AsObservable();
        }
        public IObservable<bool> IsSalesResourceSectionItemEmptyObservable()
        {
            return mIsSalesResourceSectionItemEmptySubject.AsObservable();
        }
        public IObservable<IEnumerable<SalesResourceSectionItem>> SalesResourceSectionObservable()
        {
            return mSalesResourceSectionItemSubject.AsObservable();
        }
        public IObservable<bool> ShowSalesRewourceListViewMoreObservable()
        {
            return mShowSalesResourceListViewViewMoreSubject.AsObservable();
        }

        /// <summary>
        /// What's new section: the featured item is the first returned feature, and the list holds
        /// up to seven features.
        /// </summary>
        protected BehaviorSubject<Feature> mFeaturedItemSubject { get; private set; } = new BehaviorSubject<Feature>(null);
        protected BehaviorSubject<IEnumerable<Feature>> mWhatsNewItemsSubject { get; private set; } = new BehaviorSubject<IEnumerable<Feature>>(null);
        protected BehaviorSubject<bool> mIsWhatsNewItemsBusy = new BehaviorSubject<bool>(false);
        protected BehaviorSubject<bool> mIsWhatsNewItemsEmptySubject = new BehaviorSubject<bool>(true);
        protected BehaviorSubject<bool> mShowWhatsNewListViewViewMoreSubject = new BehaviorSubject<bool>(false);

        public IObservable<Feature> FeaturedItemObservable()
        {
            return mFeaturedItemSubject.AsObservable();
        }
        public IObservable<IEnumerable<Feature>> WhatsNewItemsObservable()
        {
            return mWhatsNewItemsSubject.AsObservable();
        }
        public IObservable<bool> IsWhatsNewItemsBusy()
        {
            return mIsWhatsNewItemsBusy.AsObservable();
        }
        public IObservable<bool> IsWhatsNewItemsObservable()
        {
            return mIsWhatsNewItemsEmptySubject.AsObservable();
        }
        public IObservable<bool> ShowWhatsNewListViewMoreObservable()
        {
            return mShowWhatsNewListViewViewMoreSubject.AsObservable();
        }

        /// <summary>
        /// SOS research section publishes a single feature rather than a list and has no view-more
        /// flag.
        /// </summary>
        protected BehaviorSubject<bool> mIsSosResearchBusySubject = new BehaviorSubject<bool>(false);
        protected BehaviorSubject<bool> mIsSosResearchEmptySubject = new BehaviorSubject<bool>(true);
        protected BehaviorSubject<Feature> mSosResearchItemSubject { get; private set; } = new BehaviorSubject<Feature>(null);

        public IObservable<bool> IsSosResearchBusy()
        {
            return mIsSosResearchBusySubject.AsObservable();
        }
        public IObservable<bool> IsSosResearchEmptyObservable()
        {
            return mIsSosResearchEmptySubject.AsObservable();
        }
        public IObservable<Feature> SosResearchItemsObservable()
        {
            return mSosResearchItemSubject.AsObservable();
        }

        protected BehaviorSubject<bool> mIsLatestVideosBusy = new BehaviorSubject<bool>(false);
        protected BehaviorSubject<bool> mIsLatestVideosItemsEmptySubject = new BehaviorSubject<bool>(true);
        protected BehaviorSubject<IEnumerable<AssetItem>> mLatestVideosItemsSubject { get; private set; } = new BehaviorSubject<IEnumerable<AssetItem>>(null);
        protected BehaviorSubject<bool> mShowLatestVideosListViewViewMoreSubject = new BehaviorSubject<bool>(false);

        public IObservable<bool> IsLatestVideosBusy()
        {
            return mIsLatestVideosBusy.AsObservable();
        }
        public IObservable<bool> IsLatestVideosItemsEmptyObservable()
        {
            return mIsLatestVideosItemsEmptySubject.AsObservable();
        }
        public IObservable<IEnumerable<AssetItem>> LatestVideosItemsObservable()
        {
            return mLatestVideosItemsSubject.AsObservable();
        }
        public IObservable<bool> ShowLatestVideosListViewMoreObservable()
        {
            return mShowLatestVideosListViewViewMoreSubject.AsObservable();
        }


        /// <summary>
        /// WPSATA section holds at most three features and has no view-more flag.
        /// </summary>
        protected BehaviorSubject<bool> mIsWPSATAItemsBusy = new BehaviorSubject<bool>(false);
        protected BehaviorSubject<bool> mIsWPSATAItemsEmptySubject = new BehaviorSubject<bool>(true);
        protected BehaviorSubject<IEnumerable<Feature>> mWPSATAItemsSubject { get; private set; } = new BehaviorSubject<IEnumerable<Feature>>(null);

        public IObservable<bool> IsWPSATAItemsBusy()
        {
            return mIsWPSATAItemsBusy.AsObservable();
        }
        public IObservable<bool> IsWPSATAItemsEmptyObservable()
        {
            return mIsWPSATAItemsEmptySubject.AsObservable();
        }
        public IObservable<IEnumerable<Feature>> WPSATAItemsObservable()
        {
            return mWPSATAItemsSubject.AsObservable();
        }

        /// <summary>
        /// Page size used when requesting videos, technique guides and patient education
        /// animations; defaults to 10.
        /// </summary>
        private int numberToDisplay = 10;
        public int NumberOfItemsToDisplay
        {
            get { return numberToDisplay; }
            set
            {
                // Zero is ignored, so setting 0 keeps the current size (10 stays 10); negative
                // values are accepted as given.
                if (value != 0 && value != numberToDisplay)
                {
                    numberToDisplay = value;
                }
            }
        }

        public override string NavigationTitle => Device.GetString("DISCOVER");


        /// <summary>
        /// AssetContentUpdated has no case of its own in refreshData, so it takes the full-refresh
        /// path just like All.
        /// </summary>
        public enum RefreshType
        {
            All = 0,
            WhatsNew = 1,
            AssetContentUpdated = 2,
        }

        public DiscoverViewModel(IDevice device) : base(device)
        {
            ViewType = ViewType.Discover;
        }

        /// <summary>
        /// A null or completed task, including a faulted one, lets a new full refresh begin;
        /// otherwise the running task is returned and no new load starts.
        /// </summary>
        public override Task RefreshData()
        {

            if (refreshTask?.IsCompleted ?? true)
            {
                refreshTask = refreshData(DiscoverViewModel.RefreshType.All);
            }
            return refreshTask;

        }

        /// <summary>
        /// Uses the same in-flight task as the parameterless overload, so a WhatsNew request made
        /// during a full refresh gets the full refresh's task rather than a separate one.
        /// </summary>
        public Task RefreshData(DiscoverViewModel.RefreshType type)
        {

            if (refreshTask?.IsCompleted ?? true)
            {
                refreshTask = refreshData(type);
            }
            return refreshTask;

        }

        /// <summary>
        /// Builds one task per section and awaits them together. Task.WhenAll waits for every
        /// loader, so one failing section does not stop the others from publishing, and the first
        /// exception then faults the returned task.
        /// </summary>
        private async Task refreshData(DiscoverViewModel.RefreshType list = DiscoverViewModel.RefreshType.All)
        {

            var TaskList = new List<Task>();

            switch (list)
            {
                // Only the what's new section reloads; every other section keeps its published
                // values.
                case DiscoverViewModel.RefreshType.WhatsNew:
                    TaskList.Add(GetWhatsNewAsync());
                    break;
                default:

                    // Quick links load only when the settings define them; otherwise the section
                    // is reported empty without making any request.
                    if (Settings.DiscoverQuickLinkSections != null)
                    {
                        QuickLinkSectionName = Settings.DiscoverQuickLinkSections?.Title;
                        TaskList.Add(GetDiscoverQuickLinkSectionsForUserGoups());
                    }
                    else
                    {
                        mIsSalesResourceSectionItemEmptySubject.OnNext(true);
                    }

                    TaskList.Add(GetWhatsNewAsync());
                    TaskList.Add(GetWPSATA());
                    TaskList.Add(GetSOSResearch());
                    TaskList.Add(GetLatestVideosAsync());
                    TaskList.Add(GetLatestTechniqueGuidesAsync());
                    TaskList.Add(GetLatestPatientEducationAnimationAsync());
                    break;
            }

            // Because of ConfigureAwait(false) here and in the loaders, subject updates may reach
            // subscribers on a thread-pool thread rather than the caller's context.
            await Task.WhenAll(TaskList).ConfigureAwait(false);
            TaskList.Clear();
        }

        /// <summary>
        /// Requests seven what's new features. The view-more flag turns true only if the response
        /// holds more than seven, and the published list is capped at seven.
        /// </summary>
        private async Task GetWhatsNewAsync()
        {
            int numberOfItemsToDisplay = 7;
            mIsWhatsNewItemsBusy.OnNext(true);
            try
            {
            var featuredItemsResponse = await AssetManager.Shared.Features((int)FeatureType.WhatsNew, ViewType.Discover, numberOfItemsToDisplay).ConfigureAwait(false);
            mShowWhatsNewListViewViewMoreSubject.OnNext(featuredItemsResponse.Count() > numberOfItemsToDisplay);
            mIsWhatsNewItemsEmptySubject.OnNext(!featuredItemsResponse.Any());
            if (featuredItemsResponse.Any())
            {
                // The first feature doubles as the featured item and also stays in the list.
                mFeaturedItemSubject.OnNext(featuredItemsResponse[0]);
                mWhatsNewItemsSubject.OnNext(featuredItemsResponse.Take(numberOfItemsToDisplay));
            }
            }
            finally
            {
            // Runs even when the request throws, so the busy flag is cleared before the exception
            // reaches Task.WhenAll.
            mIsWhatsNewItemsBusy.OnNext(false);
            }
        }

        /// <summary>
        /// Requests numberToDisplay videos and compares the count against the same value through
        /// the property. With 10, eleven results set view-more true and publish only the first ten.
        /// </summary>
        private async Task GetLatestVideosAsync()
        {
            mIsLatestVideosBusy.OnNext(true);
            try
            {
            var latestVideos = await AssetManager.Shared.LatestVideos(numberToDisplay, Settings.Locale, true).ConfigureAwait(false);
            mShowLatestVideosListViewViewMoreSubject.OnNext(latestVideos.Count() > NumberOfItemsToDisplay);
            // The empty flag is pushed before the items, so subscribers see the flag change first.
            mIsLatestVideosItemsEmptySubject.OnNext(!latestVideos.Any());
            if (latestVideos.Any())
            {
                mLatestVideosItemsSubject.OnNext(latestVideos.Take(NumberOfItemsToDisplay));
            }
            }
            finally
            {
            mIsLatestVideosBusy.OnNext(false);
            }
        }

        /// <summary>
        /// Same pattern as the video loader, requesting technique guides without forcing a refresh.
        /// </summary>
        private async Task GetLatestTechniqueGuidesAsync()
        {        
            mIsTechniqeGuidesBusy.OnNext(true);
            try
            {

            var techniqueGuides = await AssetManager.Shared.TechniqueGuides(numberToDisplay, Settings.Locale, forceRefresh: false).ConfigureAwait(false);
            mShowTechniqueGuideListViewViewMoreSubject.OnNext(techniqueGuides.Count() > numberToDisplay);
            mIsTechniqeGuideItemsEmptySubject.OnNext(!techniqueGuides.Any());
            if (techniqueGuides.Any())
            {
                mTechniqeGuideItemsSubject.OnNext(techniqueGuides.Take(NumberOfItemsToDisplay));
            }
            }
            finally
            {
            mIsTechniqeGuidesBusy.OnNext(false);
            }

        }

        /// <summary>
        /// Same shape as the technique guide loader, applied to patient education animations.
        /// </summary>
        private async Task GetLatestPatientEducationAnimationAsync()
        {
            mIsPatientEducationAnimationBusy.OnNext(true);
            try
            {

            var patientEducationAnimation = await AssetManager.Shared.LatestPatientEducationAnimationAsync(numberToDisplay, Settings.Locale, forceRefresh: false).ConfigureAwait(false);
            mShowPatientEducationListViewViewMoreSubject.OnNext(patientEducationAnimation.Count() > NumberOfItemsToDisplay);
            mIsPatientEducationAnimationItemsEmptySubject.OnNext(!patientEducationAnimation.Any());
            if (patientEducationAnimation.Any())
            {
                mPatientEducationAnimationItemsSubject.OnNext(patientEducationAnimation.Take(NumberOfItemsToDisplay));
            }
            }
            finally
            {
            mIsPatientEducationAnimationBusy.OnNext(false);
            }
           
        }

        /// <summary>
        /// Loads the quick-link sales resource items and publishes the whole collection without a
        /// cap; no view-more flag is pushed.
        /// </summary>
        private async Task GetDiscoverQuickLinkSectionsForUserGoups()
        {
            mIsSalesResourcesBusy.OnNext(true);
            try
            {
            var userQuickLinkSections = await AssetManager.Shared.SalesResourceSectionItems(forceRefresh: false).ConfigureAwait(false);
            mIsSalesResourceSectionItemEmptySubject.OnNext(!userQuickLinkSections.Any());
            if (userQuickLinkSections.Any())
            {
                mSalesResourceSectionItemSubject.OnNext(userQuickLinkSections);
            }
            }
            finally
            {
            mIsSalesResourcesBusy.OnNext(false);
            }
        }

        /// <summary>
        /// Asks for a single SOS research feature with view-more unsupported, and publishes the
        /// first one returned.
        /// </summary>
        private async Task GetSOSResearch()
        {
            int itemsToDisplay = 1;
            mIsSosResearchBusySubject.OnNext(true);
            try
            {
            var sOSResearch = await AssetManager.Shared.Features((int)FeatureType.SOSResearch, ViewType.Discover, itemsToDisplay, supportViewMore: false).ConfigureAwait(false);
            mIsSosResearchEmptySubject.OnNext(!sOSResearch.Any());
            if (sOSResearch.Any())
            {
                mSosResearchItemSubject.OnNext(sOSResearch[0]);
            }
            }
            finally
            {
            mIsSosResearchBusySubject.OnNext(false);
            }
        }

        /// <summary>
        /// Asks for up to three WhatSurgeonsAreTalkingAbout features; Take caps the published list
        /// at three even if more come back.
        /// </summary>
        private async Task GetWPSATA()
        {
            int maximun = 3;
            mIsWPSATAItemsBusy.OnNext(true);
            try
            {
            var wPSATA = await AssetManager.Shared.Features((int)FeatureType.WhatSurgeonsAreTalkingAbout, ViewType.Discover, maximun, supportViewMore: false).ConfigureAwait(false);
            mIsWPSATAItemsEmptySubject.OnNext(!wPSATA.Any());
            if (wPSATA.Any())
            {                
                mWPSATAItemsSubject.OnNext(wPSATA.Take(maximun));
            }
            }
            finally
            {
            mIsWPSATAItemsBusy.OnNext(false);
            }
        }
    }
}
