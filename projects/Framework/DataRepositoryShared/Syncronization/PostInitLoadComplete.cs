/*
 * Handler signature for the post-init load event: a sender plus typed arguments.
 */
namespace DataRepositoryShared.Syncronization
{
	public delegate void PostInitLoadComplete(object sender, PostInitLoadCompleteEventArgs e);
}
