// Stand-in for the web service and the VistA site behind it: runs the small part of M that screens use.
using System;
using System.Collections.Generic;
using System.Text;

namespace MdwsService
{
	/// <summary>
	/// Runs a screen: IF and SET commands over expressions evaluated strictly left to right,
	/// with literals, local variables, global and naked references, $D, $P, unary ' + -
	/// and binary = &lt; &gt; '= '&lt; '&gt; &amp; ! _. Anything else is an M error.
	/// </summary>
	internal sealed class MInterpreter
	{
		readonly GlobalStore store;
		readonly Dictionary<string, string> locals = new Dictionary<string, string>(StringComparer.Ordinal);
		GlobalRef naked;
		string code;
		int pos;

		public MInterpreter(GlobalStore store)
		{
			this.store = store;
		}

		/// <summary>Runs the screen for one entry, with Y the IEN, U "^" and the naked indicator
		/// as if <paramref name="entryZero"/> had just been referenced; true when no IF failed.</summary>
		public bool Screen(string screen, string ien, GlobalRef entryZero)
		{
			locals.Clear();
			locals["Y"] = ien;
			locals["U"] = "^";
			naked = entryZero.Parent();
			code = screen ?? "";
			pos = 0;
			while (true)
			{
				while (pos < code.Length && code[pos] == ' ')
					pos++;
				if (pos >= code.Length)
					return true;
				int start = pos;
				while (pos < code.Length && char.IsAsciiLetter(code[pos]))
					pos++;
				string word = code.Substring(start, pos - start).ToUpperInvariant();
				bool isIf = word == "I" || word == "IF";
				if (!isIf && word != "S" && word != "SET")
					throw Error("<COMMAND> only IF and SET are supported");
				if (pos < code.Length && code[pos] == ':')
					throw Error("postconditionals are not supported");
				if (pos >= code.Length || code[pos] != ' ' || pos + 1 >= code.Length || code[pos + 1] == ' ')
					throw Error("argumentless " + word + " is not supported");
				pos++;
				do
				{
					if (isIf)
					{
						if (!Truth(Expr()))
							return false;
					}
					else
					{
						string name = LocalName();
						Expect('=');
						locals[name] = Expr();
					}
				}
				while (Accept(','));
				if (pos < code.Length && code[pos] != ' ')
					throw Error("unexpected '" + code[pos] + "'");
			}
		}

		string Expr()
		{
			string left = Atom();
			while (pos < code.Length && code[pos] != ',' && code[pos] != ')' && code[pos] != ' ')
			{
				bool not = code[pos] == '\'';
				if (not)
					pos++;
				char op = pos < code.Length ? code[pos] : ' ';
				// After ' this stub accepts only = < and >, so '& and '! give an M error here,
				// while M also allows them as not-and and not-or.
				if ((not ? "=<>" : "=<>&!_").IndexOf(op) < 0)
					throw Error("operator '" + (not ? "'" : "") + op + "' is not supported");
				pos++;
				string right = Atom();
				string result;
				switch (op)
				{
					case '=': result = Bool(left == right); break;
					case '<': result = Bool(MValue.NumericValue(left) < MValue.NumericValue(right)); break;
					case '>': result = Bool(MValue.NumericValue(left) > MValue.NumericValue(right)); break;
					case '&': result = Bool(Truth(left) && Truth(right)); break;
					case '!': result = Bool(Truth(left) || Truth(right)); break;
					default: result = left + right; break;
				}
				left = not ? Bool(result == "0") : result;
			}
			return left;
		}

		string Atom()
		{
			if (pos >= code.Length)
				throw Error("an expression is missing");
			char c = code[pos];
			switch (c)
			{
				case '\'':
					pos++;
					return Bool(!Truth(Atom()));
				case '+':
					pos++;
					return MValue.Number(MValue.NumericValue(Atom()));
				case '-':
					pos++;
					return MValue.Number(-MValue.NumericValue(Atom()));
				case '(':
					pos++;
					string value = Expr();
					Expect(')');
					return value;
				case '"':
					return StringLiteral();
				case '$':
					return Function();
				case '^':
					return store.Get(GlobalReference());
			}
			if (char.IsAsciiDigit(c) || c == '.')
				return NumberLiteral();
			if (c == '%' || char.IsAsciiLetter(c))
			{
				string name = LocalName(), local;
				if (!locals.TryGetValue(name, out local))
					throw Error("<UNDEFINED> local variable " + name);
				return local;
			}
			throw Error("unexpected '" + c + "'");
		}

		string Function()
		{
			pos++;
			int start = pos;
			while (pos < code.Length && char.IsAsciiLetter(code[pos]))
				pos++;
			string name = code.Substring(start, pos - start).ToUpperInvariant();
			if (name == "D" || name == "DATA")
			{
				Expect('(');
				int data;
				if (pos < code.Length && code[pos] == '^')
					data = store.Data(GlobalReference());
				else
					data = locals.ContainsKey(LocalName()) ? 1 : 0;
				Expect(')');
				return data.ToString();
			}
			if (name == "P" || name == "PIECE")
			{
				Expect('(');
				string s = Expr();
				Expect(',');
				string delimiter = Expr();
				decimal n = Accept(',') ? MValue.NumericValue(Expr()) : 1;
				Expect(')');
				return MValue.Piece(s, delimiter, n);
			}
			throw Error("$" + name + " is not supported");
		}

		/// <summary>^NAME, ^NAME(subs) or the naked ^(subs); sets the naked indicator.</summary>
		GlobalRef GlobalReference()
		{
			pos++;
			string name = null;
			if (pos >= code.Length || code[pos] != '(')
				name = Name("global");
			List<string> subs = new List<string>();
			if (Accept('('))
			{
				do
				{
					string sub = Expr();
					if (sub == "")
						throw Error("<SUBSCRIPT> a subscript is empty");
					subs.Add(sub);
				}
				while (Accept(','));
				Expect(')');
			}
			GlobalRef reference;
			if (name != null)
				reference = new GlobalRef(name, subs);
			else if (naked == null)
				throw Error("<NAKED> there is no naked indicator");
			else
				reference = naked.Child(subs.ToArray());
			naked = reference.Subs.Length > 0 ? reference.Parent() : null;
			return reference;
		}

		string LocalName()
		{
			string name = Name("local variable");
			if (pos < code.Length && code[pos] == '(')
				throw Error("subscripted local variables are not supported");
			return name;
		}

		string Name(string what)
		{
			int start = pos;
			if (pos < code.Length && (code[pos] == '%' || char.IsAsciiLetter(code[pos])))
				for (pos++; pos < code.Length && char.IsAsciiLetterOrDigit(code[pos]); pos++)
				{
				}
			if (pos == start)
				throw Error("a " + what + " name is missing");
			return code.Substring(start, pos - start);
		}

		string StringLiteral()
		{
			StringBuilder value = new StringBuilder();
			for (pos++; ; pos++)
			{
				if (pos >= code.Length)
					throw Error("a string is not closed");
				if (code[pos] == '"')
				{
					if (pos + 1 >= code.Length || code[pos + 1] != '"')
						break;
					pos++;
				}
				value.Append(code[pos]);
			}
			pos++;
			return value.ToString();
		}

		/// <summary>
		/// Reads digits with an optional fraction only. An exponent, which M numeric literals
		/// allow, is left unread here, and the E after the digits then fails in Expr as an
		/// unsupported operator.
		/// </summary>
		string NumberLiteral()
		{
			int start = pos;
			while (pos < code.Length && char.IsAsciiDigit(code[pos]))
				pos++;
			if (pos < code.Length && code[pos] == '.')
				for (pos++; pos < code.Length && char.IsAsciiDigit(code[pos]); pos++)
				{
				}
			string literal = code.Substring(start, pos - start);
			if (literal == ".")
				throw Error("a number has no digits");
			return MValue.Number(MValue.NumericValue(literal));
		}

		void Expect(char c)
		{
			if (!Accept(c))
				throw Error("'" + c + "' expected");
		}

		bool Accept(char c)
		{
			if (pos >= code.Length || code[pos] != c)
				return false;
			pos++;
			return true;
		}

		static bool Truth(string value)
		{
			return MValue.NumericValue(value) != 0;
		}

		static string Bool(bool value)
		{
			return value ? "1" : "0";
		}

		ServiceFault Error(string message)
		{
			return new ServiceFault("M error at column " + (pos + 1) + " of screen \"" + code + "\": " + message);
		}
	}
}
