// The Resource class that the Xamarin.Android build generates from Resources/ and commits; it
// stands for R.
namespace Wigetta.Droid
{
    public partial class Resource
    {
        public partial class Id
        {
            public const int architectView = 0x7f060000;
        }

        public partial class Layout
        {
            public const int LayoutErrorActivity = 0x7f030000;
            public const int LayoutIndexActivity = 0x7f030001;
            public const int LayoutWikitudeMainActivity = 0x7f030002;
        }
    }
}
