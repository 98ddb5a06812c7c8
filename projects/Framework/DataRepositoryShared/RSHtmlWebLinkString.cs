namespace DataRepositoryShared
{
    /// <summary>
    /// A web link field value (entity type RSHtmlLink); the link text is in Value.
    /// </summary>
    public class RSHtmlWebLinkString : RSStringValueBase { }
}
