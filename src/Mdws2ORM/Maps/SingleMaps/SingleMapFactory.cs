/*
 * Builds maps for a file, a root and a field chosen at run time. Each reads that one field as text
 * into Container<string>.Item.
 */
namespace Mdws2ORM.Maps.SingleMaps
{
	/// <summary>
	/// Maps that read one field of a file into a Container.
	/// </summary>
	public static class SingleMapFactory
	{
		/// <summary>
		/// NewEntity ignores the IEN, so the entity holds only the field value; the IEN survives
		/// only in Entry.Ien. All maps made here share the Container&lt;string&gt; cache slot, so
		/// entries of different files with equal IENs replace one another there.
		/// </summary>
		private class StringEntityMap : EntityMap<Container<string>>
		{
			private readonly string file;
			private readonly string location;
			private readonly string field;

			public StringEntityMap(string file, string location, string field)
			{
				this.file = file;
				this.location = location;
				this.field = field;
			}

			public override string Location { get { return location; } }
			public override Container<string> NewEntity(string ien) { return new Container<string>(); }

			public override string File { get { return file; } }

			protected override void MapFields()
			{
				MapFreeText(field, (m, s) => m.Item = s);
			}
		}

		/// <summary>
		/// The map is not registered with a session, so it is passed to the List overload that
		/// takes a map.
		/// </summary>
		public static EntityMap<Container<string>> MakeStringEntityMap(string file, string location, string field)
		{
			return new StringEntityMap(file, location, field);
		}
	}
}
