/*
 * A ScrollView subclass that adds no behavior; its constructor is empty.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Wigetta
{
	public class CustomScrollView : ScrollView
	{
		public CustomScrollView ()
		{            
		}
	}
}
