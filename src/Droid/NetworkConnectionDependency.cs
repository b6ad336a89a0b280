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
            ConnectivityManager cm_originals = (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService);

            // Acceso a internet....
            NetworkInfo i_activeNetworkInfo = cm_originals.ActiveNetworkInfo;

            // No active network gives null, which counts as not connected.
            return ((i_activeNetworkInfo != null) && (i_activeNetworkInfo.IsConnected));
        }
    }
}
