/*
 * Handler signature for the data-model reset event: a sender plus typed arguments.
 */
namespace DataRepositoryShared.Syncronization
{
	public delegate void DataModelReset(object sender, DataModelResetEventArgs e);
}
