// Stand-in for the Wikitude SDK's ArchitectView (an AR renderer and camera; not served here): the
// device's features come from STANDIN_AR_FEATURES (all three when unset), the key is never
// accepted, Load reads the world from the app's assets, and the host's "url" is the world opening
// a link.
using System;
using System.IO;
using Android.Content;
using Android.Views;

namespace Wikitude.Architect
{
    public enum CameraPosition { Back }

    public class StartupConfiguration
    {
        public StartupConfiguration(string key, CameraPosition cameraPosition) { }
    }

    public class ArchitectView : View
    {
        public interface IArchitectUrlListener
        {
            bool UrlWasInvoked(string uriString);
        }

        IArchitectUrlListener urlListener;

        /// <summary>The view whose world is on screen, if any.</summary>
        public static ArchitectView Current { get; private set; }

        /// <summary>The world that Load read.</summary>
        public string World { get; private set; }

        public ArchitectView(Context context) { }

        public static int getSupportedFeaturesForDevice(Context context) =>
            int.TryParse(Environment.GetEnvironmentVariable("STANDIN_AR_FEATURES"), out int features) ? features : 3;

        public void RegisterUrlListener(IArchitectUrlListener listener) => urlListener = listener;

        public void OnCreate(StartupConfiguration config) => Console.Error.WriteLine("ArchitectView: the SDK key is not valid; running unlicensed");

        public void OnPostCreate() { }

        public void Load(string url)
        {
            World = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", url));
            Current = this;
        }

        /// <summary>The world opens a link.</summary>
        public bool OpenUrl(string url) => urlListener.UrlWasInvoked(url);

        public void OnResume() { }
        public void OnPause() { }
        public void OnLowMemory() { }

        public void OnDestroy()
        {
            if (Current == this)
                Current = null;
        }
    }
}
