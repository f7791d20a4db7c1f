// Stand-in for the web service and the VistA site behind it: the answer to one call.

namespace MdwsService
{
	/// <summary>What the service answers to a call.</summary>
	public class Reply
	{
		/// <summary>Why the call failed; null when all went well.</summary>
		public string Fault { get; set; }

		/// <summary>The lines answered; empty on a fault, never null.</summary>
		public string[] Lines { get; set; } = new string[0];
	}
}
