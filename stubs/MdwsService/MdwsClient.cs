// Stand-in for the web service and the VistA site behind it: the client the program calls.
using System;
using System.IO;

namespace MdwsService
{
	/// <summary>
	/// One VistA site behind the web service, in process: its data is held as M globals in memory
	/// and every reply is computed from them.
	/// </summary>
	public class MdwsClient
	{
		readonly string siteName;
		readonly GlobalStore store = new GlobalStore();
		readonly FileMan fileMan;

		/// <summary>A site of that name, with no data and no connection.</summary>
		public MdwsClient(string siteName)
		{
			this.siteName = siteName;
			fileMan = new FileMan(store);
		}

		/// <summary>Whether a connection stands.</summary>
		public bool IsConnected { get; private set; }

		/// <summary>Reads a ZWR file: every ^NAME(subs)=value line sets that node, other lines are skipped.</summary>
		public void Load(string path)
		{
			foreach (string line in File.ReadLines(path))
			{
				GlobalRef reference;
				string value;
				if (GlobalRef.TryParseZwr(line, out reference, out value))
					store.Set(reference, value);
			}
		}

		/// <summary>Sets one node, e.g. Set("^DPT(9,0)", "NINE,PATIENT^...").</summary>
		public void Set(string reference, string value)
		{
			GlobalRef parsed;
			try
			{
				parsed = GlobalRef.ParseReference(reference ?? "");
			}
			catch (FormatException e)
			{
				throw new ArgumentException(e.Message, nameof(reference), e);
			}
			store.Set(parsed, value ?? "");
		}

		/// <summary>Connects; a fault, and no connection, when the name is not this site's.</summary>
		public Reply Connect(string siteName)
		{
			if (siteName != this.siteName)
				return Faulted("There is no site " + siteName + " behind this service");
			IsConnected = true;
			return new Reply { Lines = new[] { this.siteName } };
		}

		/// <summary>The site drops the connection.</summary>
		public void Disconnect()
		{
			IsConnected = false;
		}

		/// <summary>FileMan's lister: one IEN^values line for each entry of the file, in the index's order.</summary>
		public Reply Lister(string file, string iens, string fields, string flags, string number, string from, string part, string index, string screen, string identifier)
		{
			return Call(() => fileMan.Lister(file, iens, fields, flags, number, from, part, index, screen));
		}

		/// <summary>FileMan's gets: one IEN^values line when the entry exists, none when it does not.</summary>
		public Reply GetsEntry(string file, string iens, string fields, string flags)
		{
			return Call(() => fileMan.GetsEntry(file, iens, fields, flags));
		}

		Reply Call(Func<string[]> call)
		{
			if (!IsConnected)
				return Faulted("Not connected to site " + siteName);
			try
			{
				return new Reply { Lines = call() };
			}
			catch (ServiceFault e)
			{
				return Faulted(e.Message);
			}
			catch (Exception e)
			{
				return Faulted(e.GetType().Name + ": " + e.Message);
			}
		}

		static Reply Faulted(string fault)
		{
			return new Reply { Fault = fault, Lines = new string[0] };
		}
	}
}
