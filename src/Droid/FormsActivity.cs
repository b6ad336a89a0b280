/*
 * Launcher activity, locked to portrait, that hosts the shared Forms app. The login and AR
 * activities return here by starting it, which builds a new App with an IndexPage root.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Wigetta.Droid;
using Wigetta;
using Android.Content.PM;

namespace Wigetta.Droid
{
    [Activity(Label = "", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class FormsActivity : FormsApplicationActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Forms.Init has to run before LoadApplication so the Forms platform is ready to
            // render App's pages.
            global::Xamarin.Forms.Forms.Init(this, bundle);
            LoadApplication(new App());
        }
    }
}
