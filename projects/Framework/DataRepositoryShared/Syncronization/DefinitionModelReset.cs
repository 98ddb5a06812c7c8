/*
 * Handler signature for the definition-model reset event: a sender plus typed arguments.
 */
namespace DataRepositoryShared.Syncronization
{
	public delegate void DefinitionModelReset(object sender, DefinitionModelResetEventArgs e);
}
