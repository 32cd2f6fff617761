// Stand-in for the HockeySDK package (Microsoft.HockeyApp), a crash and usage reporting service that
// no registry here serves and that is not rebuilt: HockeyClient.Current takes the calls the app makes
// and sends or keeps nothing.
using System;
using System.Collections.Generic;

namespace Microsoft.HockeyApp
{
    public class HockeyClient
    {
        public static HockeyClient Current { get; } = new HockeyClient();

        public void TrackException(Exception exception, IDictionary<string, string> properties = null)
        {
        }

        public void TrackPageView(string name)
        {
        }

        public void Flush()
        {
        }
    }
}
