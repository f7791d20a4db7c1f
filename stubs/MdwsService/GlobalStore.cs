// Stand-in for the web service and the VistA site behind it: the site's M globals, kept in memory.
using System;
using System.Collections.Generic;

namespace MdwsService
{
	internal sealed class GlobalStore
	{
		readonly Dictionary<string, GlobalNode> globals = new Dictionary<string, GlobalNode>(StringComparer.Ordinal);

		/// <summary>The node's value; "" when it is undefined.</summary>
		public string Get(GlobalRef reference)
		{
			GlobalNode node = Find(reference);
			return node == null || node.Value == null ? "" : node.Value;
		}

		/// <summary>M's $DATA: 0 undefined, 1 value only, 10 descendants only, 11 both.</summary>
		public int Data(GlobalRef reference)
		{
			GlobalNode node = Find(reference);
			if (node == null)
				return 0;
			return (node.Value != null ? 1 : 0) + (node.Children != null && node.Children.Count > 0 ? 10 : 0);
		}

		public void Set(GlobalRef reference, string value)
		{
			GlobalNode node;
			if (!globals.TryGetValue(reference.Name, out node))
				globals[reference.Name] = node = new GlobalNode();
			foreach (string sub in reference.Subs)
			{
				if (node.Children == null)
					node.Children = new SortedDictionary<string, GlobalNode>(MValue.Collation);
				GlobalNode child;
				if (!node.Children.TryGetValue(sub, out child))
					node.Children[sub] = child = new GlobalNode();
				node = child;
			}
			node.Value = value;
		}

		/// <summary>The subscripts right below the node, in M collation.</summary>
		public IEnumerable<string> Subscripts(GlobalRef reference)
		{
			GlobalNode node = Find(reference);
			if (node == null || node.Children == null)
				return new string[0];
			return new List<string>(node.Children.Keys);
		}

		GlobalNode Find(GlobalRef reference)
		{
			GlobalNode node;
			if (!globals.TryGetValue(reference.Name, out node))
				return null;
			foreach (string sub in reference.Subs)
				if (node.Children == null || !node.Children.TryGetValue(sub, out node))
					return null;
			return node;
		}
	}
}
