namespace DataRepositoryShared.Syncronization
{
    /// <summary>
    /// A method of an entity type and one of its parameters, as the hub's contract names them
    /// among the types it exchanges.
    /// </summary>
    public class RSMetaMethod { }

    public class RSMetaMethodParameter { }
}
