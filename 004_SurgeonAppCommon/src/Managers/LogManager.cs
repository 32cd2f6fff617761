/*
 * Acts as a single logging and analytics facade: exception reports go to HockeyApp on background
 * tasks, and analytics calls are forwarded to an IAnalytics instance, with page views and flushes
 * also sent to HockeyApp when a client exists. The IAnalytics instance comes either from the
 * service locator or, through the constructor SimpleIoc prefers, from the caller. Most reporting
 * paths catch and discard their own exceptions so that logging does not disturb the calling code.
 */
namespace SurgeonApp.Common.Managers {
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Lorlatro.Common.Helpers;
    using Lorlatro.Common.Interfaces;
    using CommonServiceLocator;
    using Lorlatro.Common.Models;
    using System.Runtime.CompilerServices;
    using Microsoft.HockeyApp;
    using GalaSoft.MvvmLight.Ioc;

    public class LogManager : ManagerBase<LogManager>, IAnalytics, ILog {

        /// <summary>
        /// Receives every IAnalytics call this class forwards and is set once by either
        /// constructor.
        /// </summary>
        IAnalytics googleAnalytics;

        public LogManager() {
            // Resolves the IAnalytics implementation from the global service locator, so it relies
            // on an IAnalytics registration being present when this constructor runs.
            this.googleAnalytics = ServiceLocator.Current.GetInstance<IAnalytics>();
        }

        /// <summary>
        /// Explicit ILog implementation that returns this same instance.
        /// </summary>
        ILog ILog.Shared {
            get {
                return this;
            }
        }

        /// <summary>
        /// Marks this overload as the one SimpleIoc uses when it builds the manager, so the
        /// container injects the IAnalytics dependency.
        /// </summary>
        [PreferredConstructor()]
        public LogManager(IAnalytics googleAnalytics) {
            this.googleAnalytics = googleAnalytics;
        }

        #region ILog implementation

        public void Report(Exception ex, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0) {
            try {
                // The try only covers scheduling the task, because TrackException runs later on a
                // thread-pool thread after Report has returned.
                Task.Run(() => {
                    HockeyClient.Current.TrackException(ex, new Dictionary<string, string>
                    {
                        { "Method", memberName },
                        { "File Name", sourceFilePath },
                        { "Line Number", sourceLineNumber.ToString() }
                    });
                });
            } catch (Exception) {}
        }

        public void Report(ApiError error, string requestText, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0) {
            // A null error is ignored and nothing is reported.
            if (error == null) {
                return;
            }
            try {
                // Wraps the API error in an Exception whose Data carries the error code and the
                // request text, so HockeyApp receives both with the report.
                var ex = new Exception(error.Error_Description);
                ex.Data.Add("Code", error.Error_Code);
                ex.Data.Add("request json", requestText);
                Task.Run(() => {
                    // Caller info is passed on explicitly; otherwise the attributes would record
                    // this method instead of the original caller.
                    Report(ex, memberName, sourceFilePath, sourceLineNumber);
                });
            } catch (Exception) {}
        }

        public void Log(string message,  [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0) {
            this.Info(message, memberName, sourceFilePath, sourceLineNumber);
        }

        public void Log(Exception ex, string message = "", [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0) {
            try {
                // Uses the supplied message when it is non-empty and falls back to the exception's
                // own message otherwise.
                this.Debug(!string.IsNullOrEmpty(message) ? message : ex.Message, memberName, sourceFilePath, sourceLineNumber);
            } catch (Exception) {}
        }

        public void LogTime(TimeSpan ts, [CallerMemberName] string methodName = null, [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0) {
        }

        public void LogStart([CallerMemberName] string methodName = null, [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0) {
        }

        public void LogFinish([CallerMemberName] string methodName = null, [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0) {
        }

        public void LogFinish(TimeSpan ts, [CallerMemberName] string methodName = null, [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0) {
        }

        public void LogNotImplemented(Dictionary<string, string> extra, string method, string file, int lineNumber) {
            try {
                extra = extra ?? new Dictionary<string, string>();
                extra["Method"] = method;
                extra["File"] = file;
                extra["Line number"] = lineNumber.ToString();
                Task.Run(() => {
                    HockeyClient.Current.TrackException(new Exception(string.Format("Not Implemented Exception: {0}", method)));
                });
            } catch (Exception exception) {
                // Any failure while preparing the report is itself sent through Report(Exception),
                // which then records this method as the caller.
                Report(exception);
            }
        }



        internal void Track(object manualSync, string v, string message)
        {
        }
        #endregion

        #region IAnalytics implementation

        public void SendCampaign(string url) {
            try {
                this.googleAnalytics.SendCampaign(url);
            } catch (Exception) {}
        }

        public void SendEvent(string analyticsCategoryResourcesDetail, string action) {
            // The two-argument form sends the event with a null label.
            SendEvent(analyticsCategoryResourcesDetail, action, null);
        }
        public void SendEvent(string analyticsCategoryResourcesDetail, string action, string label) {
            try {
                this.googleAnalytics.SendEvent(analyticsCategoryResourcesDetail, action, label);
            } catch (Exception) {}
        }
        public void SendEvent(string analyticsCategoryResourcesDetail, string action, string label, long value) {
            try {
                this.googleAnalytics.SendEvent(analyticsCategoryResourcesDetail, action, label, value);
            } catch (Exception) {}
        }

		public void OpenScreen(string title) {
			// Unlike the SendEvent overloads, OpenScreen and the members below do not catch
			// exceptions from the wrapped analytics instance.
			this.googleAnalytics.OpenScreen(title);
            // The null-conditional call skips the page view when no HockeyApp client is available.
            HockeyClient.Current?.TrackPageView(title);
		}

		public void CloseScreen(string title) {
            this.googleAnalytics.CloseScreen(title);
        }

        public void Dispatch() {
            this.googleAnalytics.Dispatch();
            // Flushes queued HockeyApp telemetry after dispatching analytics, and is skipped when
            // no client exists.
            HockeyClient.Current?.Flush();
        }

        /// <summary>
        /// When no label is given, the analytics instance receives "empty_label".
        /// </summary>
        public void SendTiming(string category, string variable, double value, string label = "empty_label") {
            this.googleAnalytics.SendTiming(category, variable, value, label);
        }

        public string UserType {
            set {
                this.googleAnalytics.UserType = value;
            }
        }

        public string NetworkStatus {
            set {
                this.googleAnalytics.NetworkStatus = value;
            }
        }

        public void SetEnabled(bool value) {
            this.googleAnalytics.SetEnabled(value);
        }

        #endregion

        #region private methods

        public void Debug(string message,  [CallerMemberName] string methodName = null, [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
        }

        public void Info(string message,  [CallerMemberName] string methodName = null, [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
        }

        public void Error(string message, Exception ex,  [CallerMemberName] string methodName = null, [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0) {
        	// Only the message is written, to the debug output.
        	System.Diagnostics.Debug.WriteLine(message);
        }

        #endregion
    }
}
