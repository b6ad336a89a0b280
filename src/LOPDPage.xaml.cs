using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Wigetta
{
	public partial class LOPDPage : ContentPage
	{
		/// <summary>
		/// Shows the privacy-policy form at the given URL in a web view.
		/// </summary>
		public LOPDPage (string url)
		{
			InitializeComponent ();
			webLopd.Source = new UrlWebViewSource {Url = url};
		}

		/// <summary>
		/// Closes this page, which TheBookPage shows modally.
		/// </summary>
		async void btnBack_Clicked(object sender, EventArgs e)
		{
			await Navigation.PopModalAsync ();
		}
	}
}
