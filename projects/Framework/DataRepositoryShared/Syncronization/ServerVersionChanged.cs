/*
 * Handler signature for the server-version event: a sender plus typed event arguments.
 */
namespace DataRepositoryShared.Syncronization
{
	public delegate void ServerVersionChanged(object sender, ServerVersionChangedEventArgs e);
}
