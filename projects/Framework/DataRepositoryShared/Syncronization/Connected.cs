/*
 * Handler signature for the connected event: a sender plus typed event arguments.
 */
namespace DataRepositoryShared.Syncronization
{
	public delegate void Connected(object sender, ConnectedEventArgs e);
}
