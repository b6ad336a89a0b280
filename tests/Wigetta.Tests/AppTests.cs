/*
 * Drives the app end to end through the host's Program and the stubbed phone. Each test starts
 * from a fresh launch, feeds host commands through Run, and then checks the screen text, Phone's
 * activity stack, the Forms page stack and Application.Properties. The constructor gives every
 * test an empty data folder, clears the sign-in and AR environment variables and makes sure the
 * registration replacement is listening, so a test that needs any of these sets them itself.
 * Parallel runs are turned off because Phone, Program's alert counter, the registration store and
 * the environment variables are static and shared by all tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using Stubs;
using Wigetta;
using Wigetta.Droid;
using Wikitude.Architect;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test launches the app afresh, with empty app data, as the host does.</summary>
public class AppTests
{
    public AppTests()
    {
        // On Unix, .NET takes LocalApplicationData from XDG_DATA_HOME, so the properties file of
        // the Forms stub lands in a new empty folder and no saved profile leaks in from an earlier
        // test.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
        Environment.SetEnvironmentVariable("STANDIN_FACEBOOK_USER", null);
        Environment.SetEnvironmentVariable("STANDIN_AR_FEATURES", null);
        // Start returns at once while a listener is up, so one listener and its Registrations
        // serve every test. After a test calls Stop, the next constructor starts a new listener on
        // a new port.
        RegistrationService.Start();
        // Resets the alert count and the activity stack, then starts the activity marked
        // MainLauncher.
        Program.Launch();
    }

    /// <summary>
    /// Each line goes through Execute, which returns only after Phone.Run has drained the queued
    /// starts, finishes and awaits. Screen then shows only the alerts raised since the last Screen
    /// or Launch.
    /// </summary>
    static string Run(params string[] lines)
    {
        foreach (var line in lines)
            Program.Execute(line);
        return Program.Screen();
    }

    [Fact]
    public void LaunchShowsIndexPageInNavigationPage()
    {
        var activity = Assert.IsType<FormsActivity>(Phone.Top);
        var navigation = Assert.IsType<NavigationPage>(activity.FormsApplication.MainPage);
        Assert.IsType<IndexPage>(navigation.CurrentPage);
        // Screen names only the page's visible view fields, so finding btnRA shows the index page
        // is on screen.
        Assert.Contains("btnRA", Program.Screen());
    }

    [Fact]
    public void BookPageOffersSignUpToNewUser()
    {
        string screen = Run("tap btnTheBook");
        var page = Assert.IsType<TheBookPage>(Program.CurrentPage);
        Assert.Equal(new[] { "Argentina", "Chile", "Colombia", "Costa Rica", "Ecuador", "El Salvador", "España", "Guatemala",
            "Honduras", "México", "Nicaragua", "Panamá", "Perú", "Repubica Dominicana", "Uruguay", "Venezuela" },
            page.FindByName<Picker>("ddlPais").Items);
        Assert.Contains("lblDesc: Después del último ataque", screen);
        foreach (var name in new[] { "lblPais", "ddlPais", "chkPrivacy", "lblPrivacidad", "btnFacebook" })
            Assert.Contains(name + ":", screen);
        // Screen leaves out hidden views as well as absent ones, so this only shows btnBack is not
        // visible.
        Assert.DoesNotContain("btnBack", screen);
    }

    [Fact]
    public async System.Threading.Tasks.Task BookPageShowsOnlyTheNoticeToRegisteredUser()
    {
        Xamarin.Forms.Application.Current.Properties["id"] = "7";
        // The save goes to the properties file in the temporary folder, so the relaunched app
        // reads id 7 from there.
        await Xamarin.Forms.Application.Current.SavePropertiesAsync();
        Program.Launch();
        string screen = Run("tap btnTheBook");
        Assert.Contains("lblFacebook: Ya estás registrado", screen);
        foreach (var name in new[] { "lblPais", "ddlPais", "chkPrivacy", "lblPrivacidad", "btnFacebook" })
            Assert.DoesNotContain(name + ":", screen);
    }

    [Fact]
    public void BackKeyAndBackButtonReturnFromBookPageToIndexPage()
    {
        var activity = Phone.Top;
        Run("tap btnTheBook", "back");
        Assert.IsType<IndexPage>(Program.CurrentPage);
        // The back key is handled by the navigation page, which pops the book page. Had it not
        // been handled, the base OnBackPressed would have finished the activity, and Phone.Top
        // would differ.
        Assert.Same(activity, Phone.Top);

        Run("tap btnTheBook");
        // Clicked directly rather than through tap. The stack must then hold the index page alone,
        // so the button popped the book page and did not push a new index page.
        Program.CurrentPage.FindByName<Button>("btnBack").SendClicked();
        var index = Assert.IsType<IndexPage>(Program.CurrentPage);
        Assert.Equal(new Page[] { index }, index.Navigation.NavigationStack);
    }

    static IDictionary<string, object> Properties => Xamarin.Forms.Application.Current.Properties;

    [Fact]
    public void SignUpChecksCountryThenPrivacyBeforeAnythingElse()
    {
        var activity = Phone.Top;
        // With no country picked, the country alert is expected first. After Chile is picked but
        // privacy is left off, the privacy alert is expected. Each Run returns only the alerts new
        // since the last screen.
        Assert.Contains("alert: Atención | Seleccina el país de donde eres.", Run("tap btnTheBook", "tap btnFacebook"));
        Assert.Contains("alert: Atención | Debes aceptar formar parte", Run("pick ddlPais Chile", "tap btnFacebook"));
        Assert.Same(activity, Phone.Top);
        // A failed check starts no sign-in activity and saves nothing.
        Assert.False(Properties.ContainsKey("pais"));
    }

    [Fact]
    public void SignUpRegistersTheFacebookAccountAndSavesIt()
    {
        // Read by the login screen of the sign-in stub as id;name;email.
        Environment.SetEnvironmentVariable("STANDIN_FACEBOOK_USER", "42;Ana Pérez;ana@example.com");
        var activity = Phone.Top;
        Run("tap btnTheBook", "pick ddlPais España", "toggle chkPrivacy", "tap btnFacebook");

        var sent = RegistrationService.Registrations["ana@example.com"];
        // The registration is keyed by the email sent. The lopd value must be the token saved in
        // Properties, and the picked España is expected to be sent as 108 along with app 305.
        Assert.Equal(new[] { Properties["lopdToken"], "42", "305", "108" }, new[] { sent["lopd"], sent["fbid"], sent["app"], sent["pais"] });
        Assert.Equal(new object[] { "108", "42", "Ana Pérez", "ana@example.com" }, new[] { Properties["pais"], Properties["id"], Properties["name"], Properties["email"] });
        Assert.IsType<FormsActivity>(Phone.Top);
        // The login screen finished itself, and the app is expected to end on a new FormsActivity
        // rather than the one it left.
        Assert.NotSame(activity, Phone.Top);

        Program.Launch();
        string screen = Run("tap btnTheBook");
        Assert.Contains("lblFacebook: Ya estás registrado", screen);
        Assert.DoesNotContain("btnFacebook", screen);
    }

    [Fact]
    public void CancelledOrUnregisteredSignInSavesNoProfile()
    {
        // With STANDIN_FACEBOOK_USER unset, the login screen reports a null account, so
        // IsAuthenticated is false.
        Run("tap btnTheBook", "pick ddlPais Perú", "toggle chkPrivacy", "tap btnFacebook");
        Assert.IsType<FormsActivity>(Phone.Top);
        Assert.False(Properties.ContainsKey("id"));
        // Find throws unless btnTheBook is visible, so this also shows that the cancelled sign-in
        // left the app on the index page.
        Assert.Contains("btnFacebook", Run("tap btnTheBook"));

        Environment.SetEnvironmentVariable("STANDIN_FACEBOOK_USER", "42;Ana Pérez;ana@example.com");
        // Sign-in now succeeds, but the forwarded registration address refuses connections, so the
        // profile must still not be saved.
        RegistrationService.Stop();
        Run("pick ddlPais Perú", "toggle chkPrivacy", "tap btnFacebook");
        Assert.IsType<FormsActivity>(Phone.Top);
        Assert.False(Properties.ContainsKey("id"));
    }

    [Fact]
    public void PrivacyLinkOpensPolicyFormWithTokenAndBackButtonCloses()
    {
        Run("tap btnTheBook", "tap lblPrivacidad");
        var page = Assert.IsType<LOPDPage>(Program.CurrentPage);
        string url = ((UrlWebViewSource)page.FindByName<WebView>("webLopd").Source).Url;
        // The form's address must end with an id of 17 digits, an underscore and 11 digits, and
        // that id must equal the lopdToken in Properties.
        var match = Regex.Match(url, @"^http://forms\.example/ALopd\.aspx\?.*&id=(\d{17}_\d{11})$");
        Assert.Equal(Properties["lopdToken"], match.Groups[1].Value);
        Run("tap btnBack");
        Assert.IsType<TheBookPage>(Program.CurrentPage);
    }

    [Fact]
    public void ArScreenOpensFromIndexAndItsLinkReturnsToTheApp()
    {
        var forms = Assert.IsType<FormsActivity>(Phone.Top);
        Run("tap btnRA");
        // The Forms side pushes WikitudePage, while a separate AR activity covers the Forms
        // activity.
        Assert.IsType<WikitudePage>(forms.FormsApplication.MainPage.Navigation.NavigationStack.Last());
        var ar = Assert.IsType<WikitudeMainActivity>(Phone.Top);
        Assert.False(ar.ActionBar.IsShowing);
        // The world is read from the app's assets and must contain the architectsdk link scheme
        // that the URL listener handles.
        Assert.Contains("architectsdk://", ArchitectView.Current.World);
        Run("back");
        // The back key leaves the AR activity on top, so its back handling does not finish it.
        Assert.Same(ar, Phone.Top);
        // The host makes the AR view report this link to its registered listener.
        Run("url architectsdk://volver");
        Assert.IsType<FormsActivity>(Phone.Top);
        Assert.NotSame(forms, Phone.Top);
        // The AR activity is gone from the stack, and a new Forms activity is on top.
        Assert.DoesNotContain(ar, Phone.Stack);
    }

    [Fact]
    public void DeviceWithoutArFeaturesGetsTheErrorScreen()
    {
        // Makes the AR view report features 1 instead of the default 3. The app is expected to
        // show ErrorActivity for that value and start no AR activity.
        Environment.SetEnvironmentVariable("STANDIN_AR_FEATURES", "1");
        Run("tap btnRA");
        var error = Assert.IsType<ErrorActivity>(Phone.Top);
        // The title comes from the activity's ActivityAttribute Label, and the layout name comes
        // from the Resource constant given to SetContentView.
        Assert.Equal(("Error", "LayoutErrorActivity"), (error.Title, error.Layout));
        Assert.DoesNotContain(Phone.Stack, a => a is WikitudeMainActivity);
    }

    [Fact]
    public void IndexActivityShowsItsLayoutWithoutActionBar()
    {
        // The host looks the type up by name in Wigetta.Droid and queues its start through
        // StartActivity.
        Run("start IndexActivity");
        var index = Assert.IsType<IndexActivity>(Phone.Top);
        Assert.Equal("LayoutIndexActivity", index.Layout);
        Assert.False(index.ActionBar.IsShowing);
    }

    [Fact]
    public void AppPageCallsBuildNewNavigationStacks()
    {
        foreach (var (make, root) in new (Func<Page>, Type)[] {
            (App.GetFacebookPage, typeof(TheBookPage)), (App.GetIndexPage, typeof(IndexPage)), (App.GetIndexPageWithCameraError, typeof(IndexPage)) })
        {
            var page = Assert.IsType<NavigationPage>(make());
            Assert.IsType(root, page.CurrentPage);
            // A second call must give a different page, so none of the three factories hands back
            // a cached stack.
            Assert.NotSame(page, make());
        }
    }

    [Fact]
    public void ArTutorialPageShowsItsXamlContent()
    {
        // Builds the page directly, without launching, and checks the Label that its XAML sets as
        // Content.
        Assert.Contains("cámara", Assert.IsType<Label>(new ARTutorialPage().Content).Text);
    }
}
