/*
 * A single-method contract, with no return value, for opening a Facebook login page.
 */
namespace Wigetta
{
	public interface ILoginFacebook
	{
		void OpenLoginFacebookPage();
	}
}
