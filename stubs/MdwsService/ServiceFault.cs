// Stand-in for the web service and the VistA site behind it: a failure that becomes a Reply's Fault.
using System;

namespace MdwsService
{
	internal sealed class ServiceFault : Exception
	{
		public ServiceFault(string message) : base(message)
		{
		}
	}
}
