using System.Collections.Generic;
using Mdws2ORM.Maps;

namespace Mdws2ORM
{
	/// <summary>
	/// Reads file entries from the site through the entity maps. Without a map argument the map
	/// registered for T is used.
	/// </summary>
	public interface ISession
	{
		IList<Entry<T>> List<T>(ListParam param, string iens) where T : class;

		IList<Entry<T>> List<T>(ListParam param, BaseEntityMap<T> map, string iens) where T : class;

		/// <summary>
		/// Null when there is no such entry. An IEN without the trailing comma gets one.
		/// </summary>
		T Get<T>(GetParam param, string iens) where T : class;

		T Get<T>(GetParam param, string iens, BaseEntityMap<T> map) where T : class;

		/// <summary>
		/// Lists entries of a subfile under parent and hands each one its parent through the map.
		/// </summary>
		IList<T> GetSubEntities<T, TParent>(ListParam param, TParent parent, string iens) where T : class;

		void SetCacheForType<T>(bool isCached);
	}
}
