/*
 * A bed whose WardsWhichCanAssign holds ward IEN strings from RoomBedMap; that map leaves Wards
 * unset.
 */
using System.Collections.Generic;

namespace BMS.VistaIntegration.Data
{
	public class RoomBed
	{
		public string IEN { get; set; }
		public string Name { get; set; }
		public List<string> WardsWhichCanAssign { get; set; }
		public List<WardLocation> Wards { get; set; }
	}
}
