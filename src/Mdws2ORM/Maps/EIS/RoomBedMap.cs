/*
 * Maps file 405.4 entries to RoomBed: field .01 is the name, and field 100 becomes a list of ward
 * IEN strings.
 */
using System;
using System.Linq;
using BMS.VistaIntegration.Data;

namespace Mdws2ORM.Maps.EIS
{
	public class RoomBedMap : EntityMap<RoomBed>
	{
		public override string Location { get { return "DG(405.4,"; } }
		public override RoomBed NewEntity(string ien) { return new RoomBed { IEN = ien }; }

		public override string File { get { return "405.4"; } }

		/// <summary>
		/// An empty field 100 gives an empty list, not null, since empty pieces are dropped; "4,7"
		/// gives "4" and "7".
		/// </summary>
		protected override void MapFields()
		{
			MapFreeText(".01", (m, s) => m.Name = s);
			// The multiple gives the ward IENs joined with commas.
			MapFreeText("100", (m, s) => m.WardsWhichCanAssign = s.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList());
		}
	}
}
