namespace Mdws2ORM.Maps
{
	/// <summary>
	/// Map of a subfile, read under a parent entry.
	/// </summary>
	public abstract class SubEntityMap<T> : BaseEntityMap<T> where T : class
	{
		/// <summary>
		/// Hands the parent entity to an entity read by ISession.GetSubEntities.
		/// </summary>
		public virtual void SetParent(T entity, object parent)
		{
		}
	}
}
