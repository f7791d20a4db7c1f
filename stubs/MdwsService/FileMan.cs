// Stand-in for the web service and the VistA site behind it: FileMan's list and get calls over the globals.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MdwsService
{
	/// <summary>
	/// Reads the data dictionary from its FileMan places (^DIC(file,0,"GL"), ^DD(file,field,0),
	/// ^DD(subfile,0,"UP"), ^DD(file,0,"IX",name,file,field)) and answers Lister and GetsEntry from the data.
	/// </summary>
	internal sealed class FileMan
	{
		readonly GlobalStore store;
		readonly MInterpreter interpreter;

		public FileMan(GlobalStore store)
		{
			this.store = store;
			interpreter = new MInterpreter(store);
		}

		public string[] Lister(string file, string iens, string fields, string flags, string number, string from, string part, string index, string screen)
		{
			file = CheckFile(file);
			string[] fieldList = Fields(file, fields);
			List<string> parents = Split(iens).Skip(1).Where(p => p != "").ToList();
			GlobalRef root = Root(file, parents, 0);
			bool backwards = (flags ?? "").Contains('B');

			if (string.IsNullOrEmpty(index))
				index = store.Data(Ref("DD", file, "0", "IX", "B")) > 0 ? "B" : "#";
			string indexField = index == "#" ? ".001" : IndexField(file, index);
			List<KeyValuePair<string, string>> keyed = new List<KeyValuePair<string, string>>();
			foreach (string ien in Entries(root))
			{
				string key = Value(file, root, ien, indexField);
				if (key == "" || !string.IsNullOrEmpty(part) && !key.StartsWith(part, StringComparison.Ordinal))
					continue;
				if (!string.IsNullOrEmpty(from) && (backwards ? MValue.Collation.Compare(key, from) >= 0 : MValue.Collation.Compare(key, from) <= 0))
					continue;
				keyed.Add(new KeyValuePair<string, string>(key, ien));
			}
			keyed.Sort((a, b) =>
			{
				int order = MValue.Collation.Compare(a.Key, b.Key);
				if (order == 0)
					order = MValue.NumericValue(a.Value).CompareTo(MValue.NumericValue(b.Value));
				return backwards ? -order : order;
			});

			int limit;
			if (!int.TryParse(number, out limit) || limit <= 0)
				limit = int.MaxValue;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> entry in keyed)
			{
				if (lines.Count >= limit)
					break;
				if (string.IsNullOrWhiteSpace(screen) || interpreter.Screen(screen, entry.Value, root.Child(entry.Value, "0")))
					lines.Add(Line(file, root, entry.Value, fieldList));
			}
			return lines.ToArray();
		}

		/// <summary>
		/// flags is never read, so values always come back internal, whereas FileMan's GETS^DIQ
		/// returns external values unless its flags include I.
		/// </summary>
		public string[] GetsEntry(string file, string iens, string fields, string flags)
		{
			file = CheckFile(file);
			string[] fieldList = Fields(file, fields);
			List<string> pieces = Split(iens).Where(p => p != "").ToList();
			if (pieces.Count == 0)
				throw new ServiceFault("The IENS \"" + iens + "\" names no entry");
			GlobalRef root = Root(file, pieces, 1);
			if (store.Data(root.Child(pieces[0])) == 0)
				return new string[0];
			return new[] { Line(file, root, pieces[0], fieldList) };
		}

		string Line(string file, GlobalRef root, string ien, string[] fields)
		{
			return ien + string.Concat(fields.Select(field => "^" + Value(file, root, ien, field)));
		}

		/// <summary>The internal value of one field of entry <paramref name="ien"/> under <paramref name="root"/>.</summary>
		string Value(string file, GlobalRef root, string ien, string field)
		{
			if (field == ".001")
				return ien;
			string[] definition = Field(file, field);
			string[] place = (definition.Length > 3 ? definition[3] : "").Split(';');
			if (place.Length != 2 || place[0] == "")
				throw new ServiceFault("Field #" + field + " of file #" + file + " has no place in the global");
			GlobalRef node = root.Child(ien, MValue.Canonic(place[0]));
			if (place[1] == "0")
			{
				string subfile = SubfileNumber(definition[1]);
				if (subfile == null)
					throw new ServiceFault("Field #" + field + " of file #" + file + " is not a multiple");
				return string.Join(",", Entries(node).Select(sub => Value(subfile, node, sub, ".01")));
			}
			int piece;
			if (!int.TryParse(place[1], out piece) || piece < 1)
				throw new ServiceFault("The place " + definition[3] + " of field #" + field + " of file #" + file + " is not supported");
			return MValue.Piece(store.Get(node), "^", piece);
		}

		/// <summary>Where a file's entries are: ^DIC(file,0,"GL") for a top-level file; for a subfile,
		/// the parent's root, the parent IEN (parents[at]) and the node of the field holding the subfile.</summary>
		GlobalRef Root(string file, IList<string> parents, int at)
		{
			string gl = store.Get(Ref("DIC", file, "0", "GL"));
			if (gl != "")
				return GlobalRef.FromRoot(gl);
			string up = store.Get(Ref("DD", file, "0", "UP"));
			if (up == "")
				throw new ServiceFault("File #" + file + " has no root");
			if (at >= parents.Count)
				throw new ServiceFault("The IENS names no entry of file #" + up + " to hold subfile #" + file);
			up = MValue.Canonic(up);
			foreach (string field in Numbers(Ref("DD", up)))
			{
				string[] definition = store.Get(Ref("DD", up, field, "0")).Split('^');
				if (definition.Length > 3 && SubfileNumber(definition[1]) == file)
					return Root(up, parents, at + 1).Child(parents[at], MValue.Canonic(definition[3].Split(';')[0]));
			}
			throw new ServiceFault("File #" + up + " has no field holding subfile #" + file);
		}

		string CheckFile(string file)
		{
			file = MValue.Canonic((file ?? "").Trim());
			if (file == "" || store.Data(Ref("DD", file)) == 0)
				throw new ServiceFault("File #" + file + " is not in the data dictionary");
			return file;
		}

		string[] Fields(string file, string fields)
		{
			string[] list = (fields ?? "").Split(';').Select(f => MValue.Canonic(f.Trim())).Where(f => f != "").ToArray();
			foreach (string field in list)
				if (field != ".001")
					Field(file, field);
			return list;
		}

		string[] Field(string file, string field)
		{
			string definition = store.Get(Ref("DD", file, field, "0"));
			if (definition == "")
				throw new ServiceFault("Field #" + field + " is not in file #" + file);
			return definition.Split('^');
		}

		string IndexField(string file, string index)
		{
			GlobalRef ix = Ref("DD", file, "0", "IX", index);
			foreach (string indexFile in store.Subscripts(ix))
				foreach (string field in store.Subscripts(ix.Child(indexFile)))
					return field;
			throw new ServiceFault("Index " + index + " is not defined for file #" + file);
		}

		/// <summary>The entries under a root: its canonical number subscripts but the header node 0.</summary>
		IEnumerable<string> Entries(GlobalRef root)
		{
			return Numbers(root).Where(s => s != "0");
		}

		IEnumerable<string> Numbers(GlobalRef reference)
		{
			return store.Subscripts(reference).Where(MValue.IsCanonicalNumber);
		}

		/// <summary>The subfile number a multiple's TYPE starts with ("44.003PA" gives "44.003"), else null.</summary>
		static string SubfileNumber(string type)
		{
			int length = 0;
			while (length < type.Length && (char.IsAsciiDigit(type[length]) || type[length] == '.'))
				length++;
			return length == 0 ? null : MValue.Canonic(type.Substring(0, length));
		}

		static IEnumerable<string> Split(string iens)
		{
			return (iens ?? "").Split(',').Select(p => MValue.Canonic(p.Trim()));
		}

		static GlobalRef Ref(string name, params string[] subs)
		{
			return new GlobalRef(name, subs);
		}
	}
}
