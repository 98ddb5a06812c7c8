namespace DataRepositoryShared.Syncronization
{
	/// <summary>
	/// The whole-number values are fixed, so they must stay stable wherever they are stored.
	/// </summary>
	public enum ReferenceChangeMode
	{
		NoReference = 0x0, 
		ReferenceAdded = 0x1, 
		ReferenceDeleted = 0x2,
		// the same values under the names the sync clients use
		None = NoReference,
		Add = ReferenceAdded,
		Remove = ReferenceDeleted,
		// the names the data repository uses: a reference coupled, and the whole value of a new item's reference field
		Create = ReferenceAdded,
		NewItem = NoReference,
		// a whole entity changed (compressed production data)
		ChangeReference = 0x4
	}
}
