/*
 * Handler signature for the pre-init load event: a sender plus typed arguments.
 */
namespace DataRepositoryShared.Syncronization
{
	public delegate void PreInitLoadComplete(object sender, PreInitLoadCompleteEventArgs e);
}
