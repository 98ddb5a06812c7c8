/*
 * Handler signature for the change-received event: a sender plus typed event arguments.
 */
namespace DataRepositoryShared.Syncronization
{
	public delegate void ChangeRecieved(object sender, ChangeRecievedEventArgs e);
}
