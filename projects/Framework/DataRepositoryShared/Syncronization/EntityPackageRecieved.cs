/*
 * Handler signature for the entity-package event: a sender plus typed event arguments.
 */
namespace DataRepositoryShared.Syncronization
{
	public delegate void EntityPackageRecieved(object sender, EntityPackageRecievedEventArgs e);
}
