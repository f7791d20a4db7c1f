using System.Collections.Generic;
using System.Linq;
using BMS.VistaIntegration.Data;
using Mdws2ORM;

namespace BMS.VistaIntegration.Mdws.Commands.EIS
{
	/// <summary>
	/// Lists room-beds in IEN order after Ien (from the first when Ien is empty), at most MaxCount,
	/// in one call.
	/// </summary>
	public class ListRoomBedCommand
	{
		public int? MaxCount { get; set; }

		public string Ien { get; set; }

		/// <summary>
		/// Set by the caller once the beds have been read.
		/// </summary>
		public bool SecondTimeCall { get; set; }

		public List<RoomBed> Execute(ISession session)
		{
			var builder = new ListParamBuilder();
			builder.Index("#");
			builder.From(Ien);

			if (MaxCount.HasValue)
				builder.Number(MaxCount.Value.ToString());

			return session.List<RoomBed>(builder.Build(), string.Empty).Select(s => s.Entity).ToList();
		}
	}
}
