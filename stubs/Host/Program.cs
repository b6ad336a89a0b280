// The start: plays the phone. It starts the registration replacement, launches the app and, after
// each line typed on standard input, prints the screen. Commands: tap NAME, pick NAME TEXT,
// toggle NAME, back, url LINK, start ACTIVITY.
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Stubs;
using Wigetta.Droid;
using Wikitude.Architect;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

public static class Program
{
    static int alertsShown;

    public static void Main()
    {
        RegistrationService.Start();
        Launch();
        Console.WriteLine(Screen());
        for (string line; (line = Console.ReadLine()) != null;)
        {
            try
            {
                Execute(line);
            }
            catch (ArgumentException e)
            {
                Console.WriteLine("? " + e.Message);
            }
            Console.WriteLine(Screen());
        }
    }

    public static void Launch()
    {
        alertsShown = FormsApplicationActivity.Alerts.Count;
        Phone.Launch(typeof(FormsActivity).Assembly);
    }

    public static void Execute(string line)
    {
        string[] words = line.Trim().Split(' ', 3);
        Phone.Run(() =>
        {
            switch (words[0])
            {
                case "tap":
                    var view = Find<View>(words[1]);
                    if (view is Button button)
                        button.SendClicked();
                    else
                        foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                            tap.SendTapped(view);
                    break;
                case "pick":
                    var picker = Find<Picker>(words[1]);
                    picker.SelectedIndex = picker.Items.IndexOf(words[2]);
                    break;
                case "toggle":
                    var toggle = Find<Switch>(words[1]);
                    toggle.IsToggled = !toggle.IsToggled;
                    break;
                case "back":
                    Phone.Top?.OnBackPressed();
                    break;
                case "url":
                    (ArchitectView.Current ?? throw new ArgumentException("no AR world on screen")).OpenUrl(words[1]);
                    break;
                case "start":
                    Android.App.Application.Context.StartActivity(typeof(FormsActivity).Assembly.GetType("Wigetta.Droid." + words[1]));
                    break;
                default:
                    throw new ArgumentException("unknown command: " + words[0]);
            }
        });
    }

    static T Find<T>(string name) where T : VisualElement =>
        CurrentPage?.FindByName<T>(name) is T found && found.IsVisible ? found : throw new ArgumentException("nothing named " + name + " on screen");

    /// <summary>The page on top of the Forms activity on top: a modal page, else the navigation stack's.</summary>
    public static Page CurrentPage
    {
        get
        {
            Page main = (Phone.Top as FormsApplicationActivity)?.FormsApplication?.MainPage;
            return main?.Navigation.ModalStack.LastOrDefault() ?? (main as NavigationPage)?.CurrentPage ?? main;
        }
    }

    public static string Screen()
    {
        var screen = new StringBuilder();
        foreach (var alert in FormsApplicationActivity.Alerts.Skip(alertsShown))
            screen.AppendLine("alert: " + alert.Title + " | " + alert.Message + " [" + (alert.Accept ?? alert.Cancel) + "]");
        alertsShown = FormsApplicationActivity.Alerts.Count;
        Activity top = Phone.Top;
        Page page = CurrentPage;
        if (top == null)
            return screen.Append("(the app has ended)").ToString();
        if (page == null)
            return screen.Append(top.GetType().Name + ": title \"" + top.Title + "\", layout " + top.Layout
                + (top.ActionBar.IsShowing ? "" : ", no action bar")).ToString();
        screen.Append(top.GetType().Name + ": " + page.GetType().Name);
        foreach (var field in page.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
            if (field.GetValue(page) is View view && view.IsVisible)
                screen.Append("\n  " + field.Name + ": " + Describe(view));
        return screen.ToString();
    }

    static string Describe(View view)
    {
        switch (view)
        {
            case Label label: return label.Text;
            case Button button: return "[" + button.Text + "]";
            case Picker picker: return (picker.SelectedItem ?? "(none)") + " of " + string.Join(", ", picker.Items);
            case Switch toggle: return toggle.IsToggled ? "on" : "off";
            case WebView web: return (web.Source as UrlWebViewSource)?.Url;
            default: return "";
        }
    }
}
