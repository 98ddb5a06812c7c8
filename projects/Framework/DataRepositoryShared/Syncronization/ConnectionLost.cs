/*
 * Handler signature for the connection-lost event: a sender plus typed event arguments.
 */
namespace DataRepositoryShared.Syncronization
{
	public delegate void ConnectionLost(object sender, ConnectionLostEventArgs e);
}
