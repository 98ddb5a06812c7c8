/*
 * Handler signature for the server-time event: a sender plus typed event arguments.
 */
namespace DataRepositoryShared.Syncronization
{
	public delegate void ServerTimeUpdate(object sender, ServerTimeUpdateEventArgs e);
}
