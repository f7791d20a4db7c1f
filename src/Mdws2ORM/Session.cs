/*
 * Turns MdwsClient replies into entities through maps registered per type. List and Get send the
 * map's file and field list to the client and pass the reply to Read. Read builds one entity per
 * line, fills its fields in map order and caches it by IEN. GetSubEntities lists a subfile, then
 * ties each result to a parent. Caching is on for every type until SetCacheForType turns it off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MdwsService;
using Mdws2ORM.Maps;

namespace Mdws2ORM
{
	/// <summary>
	/// ISession over an MdwsClient. Entities read while their type's cache is on are kept by IEN,
	/// and pointer fields are resolved from that cache.
	/// </summary>
	public class Session : ISession
	{
		private const string FaultMessage = "Mdws return a fault. Fault msj: ";

		private readonly MdwsClient client;
		/// <summary>
		/// One map per entity type; adding a second map for the same type replaces the first.
		/// </summary>
		private readonly Dictionary<Type, object> maps = new Dictionary<Type, object>();
		/// <summary>
		/// Never cleared: a later read of the same IEN overwrites the earlier entity.
		/// </summary>
		private readonly Dictionary<Type, Dictionary<string, object>> cache = new Dictionary<Type, Dictionary<string, object>>();
		private readonly HashSet<Type> uncachedTypes = new HashSet<Type>();

		public Session(MdwsClient client)
		{
			this.client = client;
		}

		public void AddMap<T>(BaseEntityMap<T> map) where T : class
		{
			maps[typeof(T)] = map;
		}

		public IList<Entry<T>> List<T>(ListParam param, string iens) where T : class
		{
			return List(param, GetMap<T>(), iens);
		}

		public IList<Entry<T>> List<T>(ListParam param, BaseEntityMap<T> map, string iens) where T : class
		{
			var reply = client.Lister(map.File, iens, map.FieldList, param.Flags, param.Number, param.From,
									  param.Part, param.Index, param.Screen, param.Identifier);
			return Read(reply, map);
		}

		public T Get<T>(GetParam param, string iens) where T : class
		{
			return Get(param, iens, GetMap<T>());
		}

		public T Get<T>(GetParam param, string iens, BaseEntityMap<T> map) where T : class
		{
			// The IENS sent must end in a comma, so "5" is sent as "5,".
			if (!iens.EndsWith(","))
				iens += ",";

			var reply = client.GetsEntry(map.File, iens, map.FieldList, param.Flags);
			// Null when the reply has no lines.
			return Read(reply, map).Select(s => s.Entity).FirstOrDefault();
		}

		public IList<T> GetSubEntities<T, TParent>(ListParam param, TParent parent, string iens) where T : class
		{
			// Throws InvalidCastException when the registered map is not a SubEntityMap.
			var map = (SubEntityMap<T>)GetMap<T>();
			var result = List(param, map, iens).Select(s => s.Entity).ToList();
			result.ForEach(e => map.SetParent(e, parent));
			return result;
		}

		public void SetCacheForType<T>(bool isCached)
		{
			if (isCached)
				uncachedTypes.Remove(typeof(T));
			else
				uncachedTypes.Add(typeof(T));
		}

		/// <summary>
		/// The cached entity of that IEN, or null when it was not read with the cache on.
		/// </summary>
		internal T FromCache<T>(string ien) where T : class
		{
			Dictionary<string, object> entities;
			object entity;
			if (string.IsNullOrEmpty(ien) || !cache.TryGetValue(typeof(T), out entities) || !entities.TryGetValue(ien, out entity))
				return null;

			return (T)entity;
		}

		private BaseEntityMap<T> GetMap<T>() where T : class
		{
			object map;
			if (!maps.TryGetValue(typeof(T), out map))
				throw new InvalidOperationException("No map is registered for " + typeof(T).Name);

			return (BaseEntityMap<T>)map;
		}

		/// <summary>
		/// Each reply line is "IEN^v1^...^vn", one value for each mapped field in order.
		/// </summary>
		private IList<Entry<T>> Read<T>(Reply reply, BaseEntityMap<T> map) where T : class
		{
			if (reply.Fault != null)
				throw new InvalidOperationException(FaultMessage + reply.Fault);

			var result = new List<Entry<T>>();
			foreach (var line in reply.Lines)
			{
				// With two mapped fields, "12^ABC^3" gives IEN "12", field 0 "ABC" and field 1
				// "3". A line with fewer pieces than fields throws IndexOutOfRangeException.
				var values = line.Split('^');
				var entity = map.NewEntity(values[0]);
				for (int i = 0; i < map.Fields.Count; i++)
					map.Fields[i].Value(entity, values[i + 1], this);

				// The entity enters the cache only after all its fields are set.
				if (!uncachedTypes.Contains(typeof(T)))
				{
					if (!cache.ContainsKey(typeof(T)))
						cache[typeof(T)] = new Dictionary<string, object>();
					cache[typeof(T)][values[0]] = entity;
				}

				result.Add(new Entry<T> { Ien = values[0], Entity = entity });
			}

			return result;
		}
	}
}
