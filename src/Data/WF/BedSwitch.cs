/*
 * A movement's ward and bed IENs only, read from file 405 by BedSwitchMap.
 */
namespace BMS.VistaIntegration.Data.WF
{
	public class BedSwitch
	{
		public string IEN { get; set; }
		public string WardLocationId { get; set; }
		public string RoomBedId { get; set; }
	}
}
