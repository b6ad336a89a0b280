// Stand-in for Xamarin.Forms' Android platform (the renderer; not served here): Forms.Init gives
// Forms the Android runtime, main thread and services; FormsApplicationActivity hosts the app,
// takes its alerts (answered with their accept button) and hands it the back key. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Newtonsoft.Json;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new PlatformServices();
            DependencyService.Register<IDeserializer, PropertiesStore>();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
        }

        class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => false;
            public string RuntimePlatform => Device.Android;
            public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
            /// <summary>
            /// Runs the action at once on the calling thread, where Forms on Android posts it to
            /// the main thread's queue.
            /// </summary>
            public void BeginInvokeOnMainThread(Action action) => action();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            /// <summary>
            /// Every named font size is 14 here. Forms on Android picks a size by the named size
            /// and the element type.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
            public Color GetNamedColor(string name) => Color.Default;
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
            public Ticker CreateTicker() => throw new NotSupportedException();
            public string GetHash(string input) => throw new NotSupportedException();
            public string GetMD5Hash(string input) => throw new NotSupportedException();
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            public void OpenUriAction(Uri uri) => throw new NotSupportedException();
            /// <summary>
            /// Device.StartTimer cannot run here. Forms on Android schedules the callback on the
            /// main looper.
            /// </summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
            public void QuitApplication() => throw new NotSupportedException();
        }

        /// <summary>Keeps Application.Properties in the app's data folder, so they outlast the app.</summary>
        class PropertiesStore : IDeserializer
        {
            static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                Application.Current.GetType().Assembly.GetName().Name, "properties.json");

            public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.FromResult(File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : null as IDictionary<string, object>);

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(properties));
                return Task.CompletedTask;
            }
        }

        class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsApplicationActivity : global::Android.App.Activity
    {
        /// <summary>Every alert shown, in order.</summary>
        public static readonly List<AlertArguments> Alerts = new List<AlertArguments>();

        static FormsApplicationActivity() => MessagingCenter.Subscribe<Page, AlertArguments>(Alerts, Page.AlertSignalName, (page, alert) =>
        {
            Alerts.Add(alert);
            alert.SetResult(alert.Accept != null);
        });

        public Application FormsApplication { get; private set; }

        protected void LoadApplication(Application application)
        {
            FormsApplication = application;
            application.DescendantAdded += (sender, e) => { if (e.Element is Page page) page.IsPlatformEnabled = true; };
            foreach (var page in application.Descendants().OfType<Page>())
                page.IsPlatformEnabled = true;
        }

        public override void OnBackPressed()
        {
            if (FormsApplication?.MainPage?.SendBackButtonPressed() != true)
                base.OnBackPressed();
        }
    }
}
