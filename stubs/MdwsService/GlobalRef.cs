// Stand-in for the web service and the VistA site behind it: a reference to a node of an M global.
using System;
using System.Collections.Generic;
using System.Text;

namespace MdwsService
{
	/// <summary>A global's name and subscripts (each a string in M canonical form), e.g. ^DPT(5,"S").</summary>
	internal sealed class GlobalRef
	{
		public readonly string Name;
		public readonly string[] Subs;

		public GlobalRef(string name, IEnumerable<string> subs)
		{
			Name = name;
			Subs = new List<string>(subs).ToArray();
		}

		public GlobalRef Child(params string[] more)
		{
			List<string> subs = new List<string>(Subs);
			subs.AddRange(more);
			return new GlobalRef(Name, subs);
		}

		/// <summary>The reference without its last subscript.</summary>
		public GlobalRef Parent()
		{
			return new GlobalRef(Name, new ArraySegment<string>(Subs, 0, Math.Max(0, Subs.Length - 1)));
		}

		/// <summary>A FileMan root as in ^DIC(file,0,"GL"): "^DPT(" or "^DIC(42,".</summary>
		public static GlobalRef FromRoot(string root)
		{
			string text = root.EndsWith("(") ? root.Substring(0, root.Length - 1)
				: root.EndsWith(",") ? root.Substring(0, root.Length - 1) + ")" : null;
			try
			{
				if (text != null)
					return ParseReference(text);
			}
			catch (FormatException)
			{
			}
			throw new ServiceFault("The file root " + root + " is not valid");
		}

		/// <summary>A whole string that is one reference with literal subscripts, e.g. ^DPT(9,0).</summary>
		public static GlobalRef ParseReference(string text)
		{
			int pos = 0;
			GlobalRef reference = Parse(text, ref pos);
			if (pos != text.Length)
				throw new FormatException("Unexpected text after the reference: " + text);
			return reference;
		}

		/// <summary>A ZWR line, ^NAME(subs)=value; false for any other line.</summary>
		public static bool TryParseZwr(string line, out GlobalRef reference, out string value)
		{
			reference = null;
			value = null;
			try
			{
				line = line.TrimEnd();
				int pos = 0;
				reference = Parse(line, ref pos);
				if (pos >= line.Length || line[pos] != '=')
					return false;
				pos++;
				value = ParseLiteral(line, ref pos);
				return pos == line.Length;
			}
			catch (FormatException)
			{
				return false;
			}
		}

		static GlobalRef Parse(string text, ref int pos)
		{
			if (pos >= text.Length || text[pos] != '^')
				throw new FormatException("A global reference starts with ^");
			pos++;
			int start = pos;
			if (pos < text.Length && (text[pos] == '%' || char.IsAsciiLetter(text[pos])))
				for (pos++; pos < text.Length && char.IsAsciiLetterOrDigit(text[pos]); pos++)
				{
				}
			if (pos == start)
				throw new FormatException("A global reference needs a name");
			string name = text.Substring(start, pos - start);
			List<string> subs = new List<string>();
			if (pos < text.Length && text[pos] == '(')
			{
				do
				{
					pos++;
					string sub = ParseLiteral(text, ref pos);
					if (sub == "")
						throw new FormatException("A subscript cannot be empty");
					subs.Add(sub);
				}
				while (pos < text.Length && text[pos] == ',');
				if (pos >= text.Length || text[pos] != ')')
					throw new FormatException("A ) is missing");
				pos++;
			}
			return new GlobalRef(name, subs);
		}

		/// <summary>A "quoted string" ("" is a quote) or a number literal, which comes back canonical.</summary>
		static string ParseLiteral(string text, ref int pos)
		{
			if (pos < text.Length && text[pos] == '"')
			{
				StringBuilder value = new StringBuilder();
				for (pos++; ; pos++)
				{
					if (pos >= text.Length)
						throw new FormatException("A string is not closed");
					if (text[pos] == '"')
					{
						if (pos + 1 >= text.Length || text[pos + 1] != '"')
							break;
						pos++;
					}
					value.Append(text[pos]);
				}
				pos++;
				return value.ToString();
			}
			int start = pos;
			if (pos < text.Length && text[pos] == '-')
				pos++;
			while (pos < text.Length && (char.IsAsciiDigit(text[pos]) || text[pos] == '.'))
				pos++;
			string word = text.Substring(start, pos - start);
			string number = MValue.Canonic(word);
			if (word == "" || number == word && !MValue.IsCanonicalNumber(word))
				throw new FormatException("Not a number: " + word);
			return number;
		}
	}
}
