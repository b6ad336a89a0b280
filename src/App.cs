using Xamarin.Forms;

namespace Wigetta
{
    public class App : Application
    {
        public App()
        {
            // The root page of your application
            MainPage = new NavigationPage(new IndexPage());
        }

        /// <summary>
        /// Each call builds a new navigation stack rooted at the book page.
        /// </summary>
        static public Page GetFacebookPage()
        {
            return new NavigationPage (new TheBookPage());
        }

        static public Page GetIndexPage()
        {
            return new NavigationPage (new IndexPage());
        }

        /// <summary>
        /// Currently returns the same page as GetIndexPage; no error state is passed.
        /// </summary>
        static public Page GetIndexPageWithCameraError()
        {
            return new NavigationPage(new IndexPage());
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
