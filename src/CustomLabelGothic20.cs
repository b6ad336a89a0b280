/*
 * Plain Label subclass that adds no members or behavior of its own.
 */
using Xamarin.Forms;
using System.Runtime;

namespace Wigetta
{
    public class CustomLabelGothic20 : Label
    {
        public CustomLabelGothic20()
        {
        }
    }
}
