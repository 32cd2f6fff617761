/*
 * Contract for an analytics sink: screen open and close, campaign URLs, events with or without a
 * 64-bit value, timings, dispatch and an on/off switch. UserType and NetworkStatus can only be
 * set.
 */
using System;

namespace Lorlatro.Common.Interfaces
{
    public interface IAnalytics
    {
        void OpenScreen(string title);
        void CloseScreen(string title);

        void SendCampaign(string url);

        void SendEvent(string category, string action, string label);

        void SendEvent(string category, string action, string label, Int64 value);

        void SendTiming(string category, string variable, double value, string label = "empty_label");

        void Dispatch();

        void SetEnabled(bool value);

        string UserType { set; }
        string NetworkStatus { set; }
    }
}
