/*
 * Reacts to network state broadcasts by restarting all downloads when the network connects and
 * stopping them when it disconnects.
 */
using Android.App;
using Android.Content;
using Android.Net;
using SurgeonApp.Common.Managers;

namespace SurgeonApp.Droid.Receivers
{
    [BroadcastReceiver]
    public class ConnectivityChangeReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // The NetworkInfo is read from the intent's "networkInfo" extra; states other than
            // Connected and Disconnected leave downloads unchanged.
            var networkInfo = (NetworkInfo)intent.Extras.Get("networkInfo");
            if (networkInfo.GetState() == NetworkInfo.State.Connected)
            {
                LogManager.Shared.Log("CONNECTED");
                DownloadManager.Shared.RestartAllDownloads();
            }
            else if (networkInfo.GetState() == NetworkInfo.State.Disconnected)
            {
				LogManager.Shared.Log("DISCONNECTED will cancel all downloads");
                DownloadManager.Shared.StopAllDownloads();
            }
        }
    }
}
