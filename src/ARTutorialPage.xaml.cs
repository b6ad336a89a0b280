/*
 * A content page whose constructor only loads its layout from XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Wigetta
{
	public partial class ARTutorialPage : ContentPage
	{
		public ARTutorialPage ()
		{
			InitializeComponent ();
		}
	}
}
