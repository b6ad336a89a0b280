// Stand-in for Android (Mono.Android is not served here): the device and its activity manager, with
// only the members that the app and the host call. Activities start, pause and finish as on a
// phone; layouts and views come from the app's Resources/layout files; the network state from
// this machine's interfaces.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class ActionBar
    {
        public bool IsShowing { get; private set; } = true;
        public void Hide() => IsShowing = false;
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public class Activity : Context
    {
        XDocument layout;
        public ActionBar ActionBar { get; } = new ActionBar();
        public string Title { get; set; }
        /// <summary>The name of the layout that SetContentView loaded (the host shows it).</summary>
        public string Layout { get; private set; }

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnResume() { }
        protected internal virtual void OnPause() { }
        protected internal virtual void OnStop() { }
        protected internal virtual void OnDestroy() { }
        public virtual void OnLowMemory() { }
        public virtual void OnBackPressed() => Finish();
        public void Finish() => Phone.Post(() => Phone.Finish(this));

        public void SetContentView(int layoutResID)
        {
            Layout = ResourceName("Layout", layoutResID);
            // Reads the layout's .axml file from the Resources/layout folder beside the build
            // output and keeps only the XML. Android instead inflates the compiled layout into a
            // view tree.
            layout = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "layout", Layout + ".axml"));
        }

        public T FindViewById<T>(int id) where T : View
        {
            XNamespace android = "http://schemas.android.com/apk/res/android";
            string name = "@+id/" + ResourceName("Id", id);
            // Each call builds a new T from the activity, with no link to the layout element.
            // Android returns the view inflated for that id, the same instance on every call.
            return layout?.Descendants().Any(e => (string)e.Attribute(android + "id") == name) == true
                ? (T)Activator.CreateInstance(typeof(T), this) : null;
        }

        string ResourceName(string kind, int id) => GetType().Assembly.GetTypes()
            .Single(t => t.DeclaringType?.Name == "Resource" && t.Name == kind)
            .GetFields().Single(f => (int)f.GetRawConstantValue() == id).Name;
    }

    /// <summary>
    /// The activity manager and the main thread's looper: starts, finishes and the main thread's
    /// awaits are queued and run once the current callback (a launch or a user's action, through
    /// Run) returns; Run returns when the queue is empty and the async handlers it started are done.
    /// </summary>
    public static class Phone
    {
        static readonly BlockingCollection<Action> pending = new BlockingCollection<Action>();
        static int operations;
        public static readonly List<Activity> Stack = new List<Activity>();
        public static Activity Top => Stack.LastOrDefault();

        internal static void Post(Action action) => pending.Add(action);

        public static void Run(Action callback)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new Looper());
            try
            {
                callback();
                while (pending.Count > 0 || Volatile.Read(ref operations) > 0)
                    pending.Take()();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        class Looper : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Phone.Post(() => d(state));
            public override void OperationStarted() => Interlocked.Increment(ref operations);
            public override void OperationCompleted() => Phone.Post(() => Interlocked.Decrement(ref operations));
        }

        public static void Launch(Assembly app)
        {
            Stack.Clear();
            while (pending.TryTake(out _)) { }
            operations = 0;
            Run(() => Start(app.GetTypes().Single(t => Attribute(t)?.MainLauncher == true)));
        }

        internal static void Start(Type type)
        {
            var covered = Top;
            // The covered activity is only paused. Android also stops an activity once another one
            // hides it, and it calls OnStart before OnResume.
            covered?.OnPause();
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Title = Attribute(type)?.Label;
            Stack.Add(activity);
            activity.OnCreate(null);
            activity.OnPostCreate(null);
            activity.OnResume();
            if (covered != null && Attribute(covered.GetType())?.NoHistory == true)
                Finish(covered);
        }

        internal static void Finish(Activity activity)
        {
            if (!Stack.Contains(activity))
                return;
            bool wasTop = activity == Top;
            if (wasTop)
                activity.OnPause();
            activity.OnStop();
            activity.OnDestroy();
            Stack.Remove(activity);
            if (wasTop)
                Top?.OnResume();
        }

        static ActivityAttribute Attribute(Type type) => type.GetCustomAttribute<ActivityAttribute>();
    }
}

namespace Android.Content
{
    public class Context
    {
        public const string ConnectivityService = "connectivity";

        /// <summary>
        /// Any other name gives null, and each call makes a new manager. Android serves many more
        /// system services.
        /// </summary>
        public object GetSystemService(string name) => name == ConnectivityService ? new Net.ConnectivityManager() : null;

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        public void StartActivity(Intent intent) => App.Phone.Post(() => App.Phone.Start(intent.ActivityType));
    }

    public class Intent
    {
        public Intent(Context packageContext, Type type) => ActivityType = type;
        public Type ActivityType { get; }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Portrait = 1 }

    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }
}

namespace Android.Net
{
    public class ConnectivityManager
    {
        /// <summary>Connected while this machine has an up interface other than loopback.</summary>
        public NetworkInfo ActiveNetworkInfo => NetworkInterface.GetAllNetworkInterfaces().Any(i =>
            i.OperationalStatus == OperationalStatus.Up && i.NetworkInterfaceType != NetworkInterfaceType.Loopback)
            ? new NetworkInfo() : null;
    }

    public class NetworkInfo
    {
        /// <summary>
        /// Always true here. Android reports the network's actual state.
        /// </summary>
        public bool IsConnected => true;
    }
}

namespace Android.OS
{
    public class Bundle { }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Error(string tag, string msg)
        {
            // Returns 0, where Android returns the number of bytes written.
            Console.Error.WriteLine("E/" + tag + ": " + msg);
            return 0;
        }
    }
}

namespace Android.Views
{
    public class View { }
}
