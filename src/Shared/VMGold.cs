namespace Bralerio.Shared.VMGold
{
	/// <summary>Names of the application database objects.</summary>
	public static class DBSettings
	{
		/// <summary>The owner of the application's database objects.</summary>
		public const string DBObjectOwner = "dbo";

		/// <summary>The name of the application database in use.</summary>
		public static string AppDBName(string dbInUse)
		{
			return dbInUse;
		}
	}

	/// <summary>The state of a detail row as the screens mark it; the files use several names for each state.</summary>
	public enum RowStatus : byte
	{
		Unspecified = 0,
		New = 1, NEW = New, NewRow = New, AddedInGridView = New,
		Modified = 2, MODIFIED = Modified, Edit = Modified, OldRowModified = Modified, ModifiedInGridView = Modified,
		Deleted = 3, DELETED = Deleted, DeletedRow = Deleted, RowToDelete = Deleted, DeletedInGridView = Deleted,
		Existing = 4, OldRowFromDB = Existing, OldRow = Existing
	}
}
