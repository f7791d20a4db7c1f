// Stand-in for the web service and the VistA site behind it: one node of an M global.
using System.Collections.Generic;

namespace MdwsService
{
	internal sealed class GlobalNode
	{
		/// <summary>The node's value; null when the node has no data of its own.</summary>
		public string Value;

		/// <summary>The subscripts below, in M collation; null until the first one is set.</summary>
		public SortedDictionary<string, GlobalNode> Children;
	}
}
