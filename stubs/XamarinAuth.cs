// Stand-in for Xamarin.Auth's Facebook sign-in (a sign-in service; not served here): the login
// screen signs in the account in STANDIN_FACEBOOK_USER ("id;name;email"), or reports a cancelled
// login when it is unset, then finishes; OAuth2Request answers the asked profile fields as JSON.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Android.App;
using Android.Content;
using Android.OS;
using Newtonsoft.Json.Linq;

namespace Xamarin.Auth
{
    public class Account
    {
        public Account(IDictionary<string, string> properties) => Properties = new Dictionary<string, string>(properties);

        public Dictionary<string, string> Properties { get; }
    }

    public class AuthenticatorCompletedEventArgs : EventArgs
    {
        public AuthenticatorCompletedEventArgs(Account account) => Account = account;
        public bool IsAuthenticated => Account != null;
        public Account Account { get; }
    }

    public class OAuth2Authenticator
    {
        /// <summary>The signed-in profiles, by access token.</summary>
        internal static readonly Dictionary<string, JObject> Profiles = new Dictionary<string, JObject>();

        /// <summary>
        /// All arguments are ignored and no authorization page is built. The login screen signs in
        /// from the environment variable instead.
        /// </summary>
        public OAuth2Authenticator(string clientId, string scope, Uri authorizeUrl, Uri redirectUrl) { }

        public event EventHandler<AuthenticatorCompletedEventArgs> Completed;

        public Intent GetUI(Context context)
        {
            LoginScreen.Authenticator = this;
            return new Intent(context, typeof(LoginScreen));
        }

        class LoginScreen : Activity
        {
            internal static OAuth2Authenticator Authenticator;

            protected internal override void OnCreate(Bundle savedInstanceState)
            {
                Account account = null;
                string[] user = Environment.GetEnvironmentVariable("STANDIN_FACEBOOK_USER")?.Split(';');
                if (user != null)
                {
                    string token = Guid.NewGuid().ToString("N");
                    Profiles[token] = new JObject { ["id"] = user[0], ["name"] = user[1], ["email"] = user[2] };
                    account = new Account(new Dictionary<string, string> { ["access_token"] = token });
                }
                Authenticator.Completed?.Invoke(Authenticator, new AuthenticatorCompletedEventArgs(account));
                Finish();
            }
        }
    }

    public class OAuth2Request
    {
        readonly Uri url;
        readonly Account account;

        public OAuth2Request(string method, Uri url, IDictionary<string, string> parameters, Account account)
        {
            this.url = url;
            this.account = account;
        }

        public Task<Response> GetResponseAsync()
        {
            // No HTTP request is made: the fields are read from the profile stored at sign-in, and
            // an unknown token throws KeyNotFoundException.
            JObject profile = OAuth2Authenticator.Profiles[account.Properties["access_token"]];
            var fields = HttpUtility.ParseQueryString(url.Query)["fields"].Split(',');
            return Task.FromResult(new Response(new JObject(fields.Select(f => new JProperty(f, profile[f]))).ToString()));
        }
    }

    public class Response
    {
        readonly string text;
        public Response(string text) => this.text = text;
        public string GetResponseText() => text;
    }
}
