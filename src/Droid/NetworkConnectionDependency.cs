/*
 * Android implementation of INetworkConnection, registered for DependencyService. It reports
 * connected only when the system has an active network marked as connected.
 */
using Android.Net;
using Android.App;
using Android.Content;

[assembly: Xamarin.Forms.Dependency(typeof(Wigetta.Droid.NetworkConnectionDependency))]

namespace Wigetta.Droid
{
    public class NetworkConnectionDependency : INetworkConnection
    {
        public bool IsConnected()
        {
            ConnectivityManager connectivityManager = (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService);

            // Acceso a internet....
            NetworkInfo activeNetworkInfo = connectivityManager.ActiveNetworkInfo;

            // A null NetworkInfo, meaning there is no active network, reads as disconnected.
            return ((activeNetworkInfo != null) && (activeNetworkInfo.IsConnected));
        }
    }
}
