using System;
using Xamarin.Forms;
using Wigetta;

#if __ANDROID__
using Android.Util;
using Java.Net;
using Java.Lang;
using Android.Content;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Android.App;
using Android.Text;
using Android.Graphics;
#endif

namespace Wigetta
{
    public partial class IndexPage
    {
        public IndexPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            

            btnTheBook.Clicked += async (sender, e) =>
            {
                await Navigation.PushAsync(new TheBookPage(), true);
            };

            btnRA.Clicked += async (sender, e) => {
                await Navigation.PushAsync(new WikitudePage(), true);
            };
            

            
        }
    }
}
