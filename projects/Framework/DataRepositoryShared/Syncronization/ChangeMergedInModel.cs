/*
 * Handler signature for the change-merged event: a sender plus typed event arguments.
 */
namespace DataRepositoryShared.Syncronization
{
	public delegate void ChangeMergedInModel(object sender, ChangeMergedInModelEventArgs e);
}
