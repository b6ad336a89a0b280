/*
 * Android screen that WikitudeMainActivity opens when the device lacks the AR features it checks
 * for; it only inflates its layout and sets the title.
 */
using Android.App;
using Android.OS;

namespace Wigetta.Droid
{
    [Activity(Label = "ErrorActivity")]
    public class ErrorActivity : Activity
    {
        private const string TITLE = "Error";

        public ErrorActivity()
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.LayoutErrorActivity);
            Title = TITLE;
        }
    }
}
