/*
 * Native Android screen that hides the action bar before inflating its index layout, with no
 * further logic.
 */
using Android.App;
using Android.OS;

namespace Wigetta.Droid
{
    [Activity(Label = "IndexActivity")]
    public class IndexActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
             base.OnCreate(bundle);
            ActionBar.Hide();
            SetContentView(Resource.Layout.LayoutIndexActivity);
        }
    }
}
