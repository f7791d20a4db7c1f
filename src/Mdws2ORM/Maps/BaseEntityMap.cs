using System;
using System.Collections.Generic;
using System.Linq;

namespace Mdws2ORM.Maps
{
	/// <summary>
	/// What entity and sub-entity maps share: the file, the entity made for an IEN and the fields
	/// read into it, in the order they are mapped. MapFields runs once, on first use.
	/// </summary>
	public abstract class BaseEntityMap<T> where T : class
	{
		private readonly object fieldsLock = new object();
		private List<KeyValuePair<string, Action<T, string, Session>>> fields;

		public abstract string File { get; }

		public abstract T NewEntity(string ien);

		protected abstract void MapFields();

		internal IList<KeyValuePair<string, Action<T, string, Session>>> Fields
		{
			get
			{
				lock (fieldsLock)
				{
					if (fields == null)
					{
						fields = new List<KeyValuePair<string, Action<T, string, Session>>>();
						MapFields();
					}
					return fields;
				}
			}
		}

		/// <summary>
		/// The field numbers as the list and get calls take them, e.g. ".01;.09".
		/// </summary>
		internal string FieldList
		{
			get { return string.Join(";", Fields.Select(f => f.Key)); }
		}

		protected void MapFreeText(string field, Action<T, string> setter)
		{
			fields.Add(new KeyValuePair<string, Action<T, string, Session>>(field, (m, s, session) => setter(m, s)));
		}

		/// <summary>
		/// An empty value leaves the property as it is.
		/// </summary>
		protected void MapDateTime(string field, Action<T, DateTime> setter)
		{
			fields.Add(new KeyValuePair<string, Action<T, string, Session>>(field, (m, s, session) =>
			{
				if (!string.IsNullOrEmpty(s))
					setter(m, Converters.FromInternalFormat(s));
			}));
		}

		/// <summary>
		/// The pointed-to entity comes from the session's cache, and is null when it is not there.
		/// </summary>
		protected void MapPointer<TPointer>(string field, Action<T, TPointer> setter) where TPointer : class
		{
			fields.Add(new KeyValuePair<string, Action<T, string, Session>>(field, (m, s, session) => setter(m, session.FromCache<TPointer>(s))));
		}
	}
}
