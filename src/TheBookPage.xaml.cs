using System;
using System.Linq;
using Xamarin.Forms;

namespace Wigetta
{
    public partial class TheBookPage
    {
        public TheBookPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            btnBack.Clicked += async (sender, e) =>
            {
                // Selects the page just below the top of the stack; the stack needs at least two
                // pages, or Last throws.
                Page paginaAux = Navigation.NavigationStack.Last(pagina => (int)Navigation.NavigationStack.IndexOf(pagina) == (int)(Navigation.NavigationStack.IndexOf(Navigation.NavigationStack.Last()) - 1));
                // Goes back by pushing that page again and then removing this one, rather than
                // popping.
                await Navigation.PushAsync(paginaAux);
                Navigation.RemovePage(this);
            };

        }
    }
}
