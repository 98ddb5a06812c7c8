/*
 * A ChangeBase subtype with no members of its own, so only its type sets it apart.
 */
namespace DataRepositoryShared.Syncronization
{
	public class EntityDeletedChange : ChangeBase
	{
	}
}
