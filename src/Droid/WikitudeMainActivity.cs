/*
 * Hosts the Wikitude ArchitectView that shows a local AR world. OnCreate checks the device's
 * supported features and either creates the view or clears it and opens ErrorActivity. A null
 * architectView therefore marks an unsupported device, and every lifecycle forwarder checks for it
 * before calling the view. OnPostCreate loads the world from assets, and any URL the world invokes
 * sends the user back to FormsActivity. WikitudeDependency lets shared Forms code open this
 * screen.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using System;
using Wikitude.Architect;
using Wigetta.Droid;
using Android.Content;
using Xamarin.Forms;

[assembly: Dependency(typeof(WikitudeDependency))]

namespace Wigetta.Droid
{
    /// <summary>
    /// NoHistory keeps this activity out of the back stack once it is left; the declared
    /// ConfigChanges let rotation happen without recreating it.
    /// </summary>
    [Activity(Label = "", MainLauncher = false, NoHistory = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class WikitudeMainActivity : Activity, ArchitectView.IArchitectUrlListener
    {
        protected ArchitectView architectView;

        public WikitudeMainActivity()
        {
           
        }

        /// <summary>
        /// Path inside the app's assets that Load receives in OnPostCreate.
        /// </summary>
        private const String SAMPLE_WORLD_URL = "Wikitude/index.html";

        private const string TITLE = "";

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            ActionBar.Hide();
            SetContentView (Resource.Layout.LayoutWikitudeMainActivity);
            Title = TITLE;
            this.architectView = FindViewById<ArchitectView>(Resource.Id.architectView);

            
            // Registered before the view is created, so URLs invoked by the AR world reach
            // UrlWasInvoked.
            this.architectView.RegisterUrlListener (this);
            
            Wikitude.Architect.StartupConfiguration config = 
                new Wikitude.Architect.StartupConfiguration(Constants.WIKITUDE_SDK_KEY, Wikitude.Architect.CameraPosition.Back);
          
            /*
             * Check for additional required features. 
             * If supported features are met, OnCreate of ArchitectView is called.
             * Otherwise the error activity is started.
             */
            int supportedFeatures = ArchitectView.getSupportedFeaturesForDevice(Android.App.Application.Context);
            // Every bit of the mask must be supported: with mask 3, supported 7 gives 7 & 3 = 3
            // and passes, while supported 1 gives 1 and fails.
            int additionalFeatures = 3;
            if ((supportedFeatures & additionalFeatures) == additionalFeatures)
            {
                this.architectView.OnCreate(config);
            }
            else
            {
                // Clearing the field keeps OnPostCreate and the other forwarders from touching a
                // view that was never created.
                this.architectView = null;
                StartActivity(typeof(ErrorActivity));
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (this.architectView != null)
            {
                this.architectView.OnResume();
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (this.architectView != null)
            {
                this.architectView.OnPause();
            }
        }

        /// <summary>
        /// Empty override, so the back button does nothing on this screen; leaving goes through
        /// UrlWasInvoked.
        /// </summary>
        public override void OnBackPressed()
        {
        }

        protected override void OnStop()
        {
            base.OnStop();
        }

        public void GetBack()
        {
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (this.architectView != null)
            {
                this.architectView.OnDestroy();
            }
        }

        public override void OnLowMemory()
        {
            base.OnLowMemory();
            if (this.architectView != null)
            {
                this.architectView.OnLowMemory();
            }
        }

        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            // ArchitectView.OnPostCreate must follow OnCreate(config) and come before Load.
            base.OnPostCreate(savedInstanceState);

            if (this.architectView != null)
            {
                // Important: call OnPostCreate()
                this.architectView.OnPostCreate();

                // Load local AR from assets
                try
                {
                    this.architectView.Load(SAMPLE_WORLD_URL);
                }
                catch (Exception e)
                {
                    // A load failure is only logged, and the screen stays open.
                    Log.Error("WIKITUDE_SAMPLE", e.ToString());
                }
            }
        }

        /// <summary>
        /// Any invoked URL, whatever its content, starts FormsActivity; with NoHistory set, this
        /// activity is then dropped.
        /// </summary>
        public bool UrlWasInvoked(string uriString)
        {
            StartActivity(typeof(FormsActivity));

            return false;
        }
    }

    /// <summary>
    /// Android side of IWikitude, letting shared Forms code open the AR screen.
    /// </summary>
    public class WikitudeDependency : IWikitude
    {
        public void OpenWikitude()
        {
            Forms.Context.StartActivity(typeof(WikitudeMainActivity));
        }
    }
}
