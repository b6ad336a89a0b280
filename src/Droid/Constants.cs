/*
 * Shared string constants; WikitudeMainActivity passes the SDK key to its Wikitude startup
 * configuration.
 */
namespace Wigetta.Droid
{
    public class Constants
    {
        public Constants()
        {
        }

        public const string LOG_TAG = "WIKITUDE-EXAMPLE";

        public const string WIKITUDE_SDK_KEY = "YOUR_WIKITUDE_SDK_KEY";
    }
}
