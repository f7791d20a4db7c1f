// Stand-in for the web service and the VistA site behind it: M's reading of values as numbers, and its collation.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace MdwsService
{
	/// <summary>
	/// Every M value is a string. This reads strings as numbers the way M does, writes numbers
	/// in M's canonical form, and orders subscripts in M collation.
	/// </summary>
	internal sealed class MValue : IComparer<string>
	{
		public static readonly MValue Collation = new MValue();

		/// <summary>"" first, then canonical numbers in numeric order, then other strings by code.</summary>
		public int Compare(string a, string b)
		{
			if (a == b)
				return 0;
			if (a == "")
				return -1;
			if (b == "")
				return 1;
			bool aNumber = IsCanonicalNumber(a), bNumber = IsCanonicalNumber(b);
			if (aNumber && bNumber)
				return NumericValue(a).CompareTo(NumericValue(b));
			if (aNumber != bNumber)
				return aNumber ? -1 : 1;
			return string.CompareOrdinal(a, b);
		}

		public static bool IsCanonicalNumber(string s)
		{
			if (string.IsNullOrEmpty(s) || s.Length > 28)
				return false;
			foreach (char c in s)
				if (c != '-' && c != '.' && !char.IsAsciiDigit(c))
					return false;
			return Number(NumericValue(s)) == s;
		}

		/// <summary>The number at the start of a string ("" and "ABC" are 0, "12AB" is 12, "--3" is 3).</summary>
		public static decimal NumericValue(string s)
		{
			s = s ?? "";
			int i = 0;
			bool negative = false;
			for (; i < s.Length && (s[i] == '+' || s[i] == '-'); i++)
				if (s[i] == '-')
					negative = !negative;
			int start = i;
			while (i < s.Length && char.IsAsciiDigit(s[i]))
				i++;
			if (i < s.Length && s[i] == '.')
				for (i++; i < s.Length && char.IsAsciiDigit(s[i]); i++)
				{
				}
			string digits = s.Substring(start, i - start).TrimEnd('.');
			if (digits == "")
				return 0;
			decimal value;
			if (!decimal.TryParse(digits, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out value))
				throw new ServiceFault("M error: <MAXNUMBER> " + s);
			return negative ? -value : value;
		}

		/// <summary>A number in M's canonical form: no leading or trailing zeros, ".5" not "0.5".</summary>
		public static string Number(decimal value)
		{
			string text = value.ToString(CultureInfo.InvariantCulture);
			if (text.Contains('.'))
				text = text.TrimEnd('0').TrimEnd('.');
			if (text.StartsWith("0."))
				text = text.Substring(1);
			else if (text.StartsWith("-0."))
				text = "-" + text.Substring(2);
			return text == "-0" || text == "" ? "0" : text;
		}

		/// <summary>An unquoted word as a subscript: a number literal ("0.1050") becomes canonical (".105"), anything else stays.</summary>
		public static string Canonic(string word)
		{
			if (string.IsNullOrEmpty(word))
				return "";
			int digits = 0, dots = 0;
			for (int i = 0; i < word.Length; i++)
			{
				char c = word[i];
				if (char.IsAsciiDigit(c))
					digits++;
				else if (c == '.')
					dots++;
				else if (c != '-' || i > 0)
					return word;
			}
			return digits > 0 && dots <= 1 ? Number(NumericValue(word)) : word;
		}

		/// <summary>M's $PIECE(s, delimiter, n).</summary>
		public static string Piece(string s, string delimiter, decimal n)
		{
			if (string.IsNullOrEmpty(delimiter) || n < 1 || n > int.MaxValue)
				return "";
			string[] pieces = (s ?? "").Split(delimiter, StringSplitOptions.None);
			int index = (int)Math.Truncate(n) - 1;
			return index < pieces.Length ? pieces[index] : "";
		}
	}
}
