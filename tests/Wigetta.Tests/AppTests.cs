using System;
using System.IO;
using Android.App;
using Stubs;
using Wigetta;
using Wigetta.Droid;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test launches the app afresh, with empty app data, as the host does.</summary>
public class AppTests
{
    public AppTests()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
        Environment.SetEnvironmentVariable("STANDIN_FACEBOOK_USER", null);
        Environment.SetEnvironmentVariable("STANDIN_AR_FEATURES", null);
        RegistrationService.Start();
        Program.Launch();
    }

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
        Assert.DoesNotContain("btnBack", screen);
    }

    [Fact]
    public void BookPageShowsOnlyTheNoticeToRegisteredUser()
    {
        Xamarin.Forms.Application.Current.Properties["id"] = "7";
        Xamarin.Forms.Application.Current.SavePropertiesAsync().Wait();
        Program.Launch();
        string screen = Run("tap btnTheBook");
        Assert.Contains("lblFacebook: Ya estás registrado", screen);
        foreach (var name in new[] { "lblPais", "ddlPais", "chkPrivacy", "lblPrivacidad", "btnFacebook" })
            Assert.DoesNotContain(name + ":", screen);
    }

    [Fact]
    public void BackKeyReturnsFromBookPageToIndexPage()
    {
        var activity = Phone.Top;
        Run("tap btnTheBook", "back");
        Assert.IsType<IndexPage>(Program.CurrentPage);
        Assert.Same(activity, Phone.Top);
    }
}
