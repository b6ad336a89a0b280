/*
 * A single-method contract for a service that opens the Wikitude view.
 */
namespace Wigetta
{
    public interface IWikitude
    {
        void OpenWikitude();
    }
}
