/*
 * A contract for a check that reports whether a network connection is available.
 */
namespace Wigetta {
	public interface INetworkConnection
	{
		bool IsConnected();
	}
}
