namespace Mdws2ORM.Maps
{
	/// <summary>
	/// Map of a top-level file; Location is the file's global root, e.g. "DG(40.8,".
	/// </summary>
	public abstract class EntityMap<T> : BaseEntityMap<T> where T : class
	{
		public abstract string Location { get; }
	}
}
