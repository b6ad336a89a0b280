/*
 * Registration page for the book. If an "id" property exists, which the login activity writes
 * after a successful registration, the page shows a registered message and hides the form.
 * Otherwise it fills the country picker and generates a new lopdToken. The Facebook button checks
 * for a chosen country, accepted privacy and connectivity, stores the country code as "pais", then
 * opens the native login through ILoginFacebook. Tapping the privacy label opens LOPDPage modally
 * with a URL that carries the token.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Wigetta
{
	public partial class TheBookPage : ContentPage
	{
		/// <summary>
		/// Mirrors the privacy switch; only switcher_Toggled changes it.
		/// </summary>
		bool _privacyAccepted;

		/// <summary>
		/// Maps the picker's display name to its code; it is filled only in the unregistered
		/// branch, where the Facebook button is visible.
		/// </summary>
		Dictionary<string, string> _paises;

		string _urlLopd;

		public TheBookPage ()
		{
			InitializeComponent ();

			this._privacyAccepted = false;

			NavigationPage.SetHasNavigationBar (this, false);

			// The action runs only on Android.
			Device.OnPlatform (Android: () => {
				btnBack.IsVisible = false;
				btnBackTemp.IsVisible = false;
				ddlPais.BackgroundColor = Color.Gray;
				lblPais.IsVisible = true;
			});

			// Si el usuario está regitrado, ocultamos partes
			if (Application.Current.Properties.ContainsKey("id")) {
				lblFacebook.Text = "Ya estás registrado para recibir las últimas novedades";
				lblFacebook.TextColor = Color.Gray;
				ddlPais.IsVisible = false;
				chkPrivacy.IsVisible = false;
				lblPrivacy.IsVisible = false;
				lblPrivacidad.IsVisible = false;
				btnFacebook.IsVisible = false;
				lblPais.IsVisible = false;
			} else {
				lblFacebook.Text = "Regístrate para recibir las últimas novedades";
				lblFacebook.TextColor = Color.Black;
				PopulatePicker ();
				// Each unregistered visit replaces any earlier token with a fresh one.
				GenerarTokenLopd ();
			}
				
			btnBack.Clicked += async (sender, e) =>
			{
				// Goes back to the page just below by popping this one.
				await Navigation.PopAsync();
			};

			btnFacebook.Clicked += (object sender, EventArgs e) => {
				// SelectedIndex is -1 while no country is chosen.
				if(ddlPais.SelectedIndex >= 0) {
					if(_privacyAccepted) { 
						var network = DependencyService.Get<INetworkConnection>();
						if (network.IsConnected()) {

							// The picker shows the dictionary keys, so the selected text maps
							// straight back to its code.
							string codPais = _paises[ddlPais.Items[ddlPais.SelectedIndex]];
							if (Application.Current.Properties.ContainsKey("pais")) {
								Application.Current.Properties["pais"] = codPais;
							} else {
								Application.Current.Properties.Add("pais", codPais);
								Application.Current.SavePropertiesAsync();
							}

							// Resolved through DependencyService to the platform's login
							// implementation.
							var login = DependencyService.Get<ILoginFacebook>();
							login.OpenLoginFacebookPage ();
						}else {
							DisplayAlert(string.Empty, "No hay conexión a internet. Comprueba tu acceso a datos.", "OK");
						}
					}else {
						DisplayAlert("Atención", "Debes aceptar formar parte de Lecturas Ejemplo y su política de privacidad para poder acceder.", "Ok");
					}
				}else {
					DisplayAlert("Atención", "Seleccina el país de donde eres.", "Ok");
				}
			};

			chkPrivacy.Toggled += switcher_Toggled;

			TapGestureRecognizer privacyTap = new TapGestureRecognizer ();
			privacyTap.Tapped += async (s, e) => {

				var network = DependencyService.Get<INetworkConnection>();
				if (network.IsConnected()) {
					// The URL embeds the current lopdToken; the indexer needs GenerarTokenLopd to
					// have run, which happens whenever this label is visible.
					this._urlLopd = "http://forms.example/ALopd.aspx?idform=YOUR_FORM_ID&idEmpr=YOUR_COMPANY_ID&vOri=http://www.editorial.example/registro_express_multipais.php?id=305&tam=0x2&id=" + Application.Current.Properties["lopdToken"];
					await this.Navigation.PushModalAsync(new LOPDPage(this._urlLopd));
				}else {
					await DisplayAlert(string.Empty, "No hay conexión a internet. Comprueba tu acceso a datos.", "OK");
				}
			};
			lblPrivacidad.GestureRecognizers.Add (privacyTap);

			this.lblDesc.Text = "Después del último ataque sufrido, los habitantes de Pueblo han recuperado la tranquilidad y su existencia transcurre en paz. Todo parece funcionar a la perfección. Sin embargo, una serie de misteriosas desapariciones van a alterar las cosas… Una amenaza externa, con forma muy peculiar; una criatura extraordinaria dotada de una poderosa arma; una clave por descubrir...\n\nEl equipo formado por Willy, Vegetta y sus mascotas, Trotuman y Vakypandy, arriesgará de nuevo sus vidas y pondrá a prueba su ingenio para solucionar el problema.";
		}

		private void switcher_Toggled(object sender, ToggledEventArgs e)
		{
			_privacyAccepted = e.Value;
		}

		private void PopulatePicker() {
			_paises = new Dictionary<string, string> ();
			_paises.Add ("Argentina", "340");
			_paises.Add ("Chile", "344");
			_paises.Add ("Colombia", "343");
			_paises.Add ("Costa Rica", "314");
			_paises.Add ("Ecuador", "345");
			_paises.Add ("El Salvador", "317");
			_paises.Add ("España", "108");
			_paises.Add ("Guatemala", "319");
			_paises.Add ("Honduras", "321");
			_paises.Add ("México", "303");
			_paises.Add ("Nicaragua", "323");
			_paises.Add ("Panamá", "324");
			_paises.Add ("Perú", "348");
			_paises.Add ("Repubica Dominicana", "326");
			_paises.Add ("Uruguay", "350");
			_paises.Add ("Venezuela", "351");

			// Adds the country names in the dictionary's enumeration order.
			foreach (var pais in _paises.Keys) {
				ddlPais.Items.Add (pais);
			}
		}

		private void GenerarTokenLopd() {
			// hh is the 12-hour clock, giving 17 digits plus "_"; a 6-digit part (100000–999998)
			// and a 5-digit part (10000–99998) follow, for 29 characters in all.
			var token = DateTime.Now.ToString("yyyyMMddhhmmssfff_");

			using (var randomNumber = RandomNumberGenerator.Create()) {
				token += NextRandomInt(randomNumber, 100000, 999999).ToString();
				token += NextRandomInt(randomNumber, 10000, 99999).ToString();
			}
				
			// As with "pais", the key is overwritten in memory when present and saved when first
			// added; the login activity saves all properties again after registration.
			if (Application.Current.Properties.ContainsKey("lopdToken")) {
				Application.Current.Properties["lopdToken"] = token;
			} else {
				Application.Current.Properties.Add("lopdToken", token);
				Application.Current.SavePropertiesAsync();
			}
		}

		/// <summary>
		/// Returns a value from minValue up to maxValue − 1 by rejection sampling, so maxValue must
		/// exceed minValue. For range 899999, limit is 4294795228: draws at or above it are redrawn
		/// so every remainder is equally likely.
		/// </summary>
		private static int NextRandomInt(RandomNumberGenerator rng, int minValue, int maxValue) {
			uint range = (uint)(maxValue - minValue);
			uint limit = uint.MaxValue - (uint.MaxValue % range);
			var bytes = new byte[4];
			uint value;
			do {
				rng.GetBytes(bytes);
				value = BitConverter.ToUInt32(bytes, 0);
			} while (value >= limit);
			return (int)(minValue + value % range);
		}
	}
}
