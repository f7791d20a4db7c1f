namespace Mdws2ORM
{
	/// <summary>
	/// Keeps the list arguments between calls; Build takes a copy, so a builder can be changed and
	/// built again for the next page. Flags start as "IP" (internal values, packed lines).
	/// </summary>
	public class ListParamBuilder
	{
		private readonly ListParam param = new ListParam { Flags = "IP" };

		public ListParamBuilder Index(string index)
		{
			param.Index = index;
			return this;
		}

		public ListParamBuilder Screen(string screen)
		{
			param.Screen = screen;
			return this;
		}

		public ListParamBuilder Number(string number)
		{
			param.Number = number;
			return this;
		}

		public ListParamBuilder From(string from)
		{
			param.From = from;
			return this;
		}

		public ListParamBuilder Partial(string part)
		{
			param.Part = part;
			return this;
		}

		/// <summary>
		/// "B" reads the index backwards.
		/// </summary>
		public ListParamBuilder AppendFlags(string flags)
		{
			param.Flags += flags;
			return this;
		}

		public ListParamBuilder Identity(string identifier)
		{
			param.Identifier = identifier;
			return this;
		}

		public ListParam Build()
		{
			return new ListParam
			{
				Index = param.Index,
				Screen = param.Screen,
				Number = param.Number,
				From = param.From,
				Part = param.Part,
				Flags = param.Flags,
				Identifier = param.Identifier
			};
		}
	}
}
