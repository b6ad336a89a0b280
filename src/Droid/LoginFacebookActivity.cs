/*
 * Runs the Facebook OAuth login in a native activity, then reads the user's id, name and email
 * from the Graph API. It registers the user with a web service and, on success, stores those
 * values in the Forms application properties. Registration reads the "lopdToken" and "pais"
 * properties, which TheBookPage writes before it opens this activity through
 * LoginFacebookDependency. Every completed login, whether it succeeds, fails or is cancelled, ends
 * by starting FormsActivity again.
 */
using System;
using Android.App;
using Android.Content;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Auth;
using Xamarin.Forms;
using Wigetta.Droid;

[assembly: Dependency(typeof(LoginFacebookDependency))]

namespace Wigetta.Droid
{
    [Activity(Label = "LoginFacebookActivity")]
    public class LoginFacebookActivity : Android.App.Activity
    {
        /// <summary>
        /// Set just before the authenticator UI is launched, so a repeat OnCreate on this same
        /// instance returns without building a second authenticator.
        /// </summary>
        bool done;

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            ActionBar.Hide();

            if (done)
            {
                return;
            }

            // Client id, "email" scope, authorize endpoint and redirect URL; Completed fires once
            // the redirect is reached or the user cancels.
            var auth = new OAuth2Authenticator("YOUR_FACEBOOK_APP_ID",
                                                "email",
                                                new Uri("https://m.facebook.com/dialog/oauth/"),
                                                new Uri("http://www.facebook.com/connect/login_success.html"));

            auth.Completed += async (sender, eventArgs) =>
            {

                //  if we authenticated successfully, get authentication token, then request the user's profile.
                if (eventArgs.IsAuthenticated)
                {
                    var accessToken = eventArgs.Account.Properties["access_token"].ToString();
                    // The request is signed with the account's token; the fields parameter limits
                    // the reply to id, name and email.
                    var request = new OAuth2Request("GET", new Uri("https://graph.facebook.com/me?fields=id,name,email"), null, eventArgs.Account);
                    var response = await request.GetResponseAsync();
                    var obj = JObject.Parse(response.GetResponseText());

                    // Replace strips any double-quote characters from each value before it is
                    // stored or sent.
                    string id = obj["id"].ToString().Replace("\"", String.Empty);
                    string name = obj["name"].ToString().Replace("\"", String.Empty);
                    string email = obj["email"].ToString().Replace("\"", String.Empty);

                    // Read with the indexer, so both keys must already exist; TheBookPage sets
                    // them before opening this login.
                    string lopd = Xamarin.Forms.Application.Current.Properties["lopdToken"].ToString();
                    string pais = Xamarin.Forms.Application.Current.Properties["pais"].ToString();

                    // APIFB; Registrar blocks, so it runs off the UI thread and the handler resumes on it.
                    if (await Task.Run(() => Registrar(email, lopd, id, "305", pais)))
                    {
                        // write preferences
                        Xamarin.Forms.Application.Current.Properties["id"] = id;
                        Xamarin.Forms.Application.Current.Properties["name"] = name;
                        Xamarin.Forms.Application.Current.Properties["email"] = email;

                        // This save also persists the "pais" and "lopdToken" entries that
                        // TheBookPage wrote earlier.
                        await Xamarin.Forms.Application.Current.SavePropertiesAsync();
                    }
                }

                // Reached for unauthenticated results and failed registrations too, so the user
                // always lands back in the Forms app.
                this.StartActivity(typeof(FormsActivity));
            };

            done = true;

            StartActivity(auth.GetUI(this));
        }

        /// <summary>
        /// Returns true only for an HTTP 200 with a non-blank body; the body's content is not
        /// inspected. Any other status, or no answer, gives false.
        /// </summary>
        private static bool Registrar(string email, string lopd, string id, string app, string pais)
        {
           bool rpta = false;

            // Every value except app is URL-escaped; app is always passed as "305" by the caller.
            string uri = "https://www.registro-libros.example/webservice/ws_registro_multipais.php?&email=" + Uri.EscapeDataString(email) + "&lopd=" + Uri.EscapeDataString(lopd) + "&fbid=" + Uri.EscapeDataString(id) + "&app=" + app + "&pais=" + Uri.EscapeDataString(pais) + "&d=1";

            var request = WebRequest.Create(uri);
            request.ContentType = "application/json";
            request.Method = "GET";
            try
            {
                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                {
                    // Non-200 statuses that do not raise a WebException are rejected here.
                    if (response.StatusCode != HttpStatusCode.OK)
                        rpta = false;
                    else
                    {
                        using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                        {
                            string content = reader.ReadToEnd();
                            if (string.IsNullOrWhiteSpace(content))
                                rpta = false;
                            else
                                rpta = true;
                        }
                    }
                }
            }
            catch (WebException)
            {
                // A non-success status or an unreachable server fails the registration.
                rpta = false;
            }

            return rpta;
        }
    }

    /// <summary>
    /// Registered through the assembly attribute, so DependencyService.Get&lt;ILoginFacebook&gt;()
    /// in shared code resolves to this class, which starts the login activity from Forms.Context.
    /// </summary>
    public class LoginFacebookDependency : ILoginFacebook
    {
        public void OpenLoginFacebookPage()
        {
            Forms.Context.StartActivity(typeof(LoginFacebookActivity));
        }
    }
}
