/*
 * The constructor loads the page's XAML layout, then gets the IWikitude implementation from
 * DependencyService and opens Wikitude.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Wigetta
{
	public partial class WikitudePage : ContentPage
	{
        public WikitudePage()
        {
            InitializeComponent();

            IWikitude iw = DependencyService.Get<IWikitude>();
            iw.OpenWikitude();
		}
	}
}
