using System;
using System.Collections;
using System.Globalization;

namespace Quaneren.Conversion.PostScript.Models
{
	/// <summary>
	/// A PostScript dictionary. Names and strings key by their text (so /a and (a) are the same
	/// key), numbers by their value (so 1 and 1.0 are the same key), booleans by their value and
	/// other objects by identity. List holds the entries as DictionaryEntry items sorted by key.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public class PostScriptDictionary : PostScriptObject
	{
		public PostScriptDictionary()
		{
			List = new SortedList(KeyComparer.Instance);
		}

		public PostScriptDictionary(int maxLength)
		{
			List = new SortedList(KeyComparer.Instance, maxLength);
		}

		public SortedList List { get; private set; }

		public override string GetPostScriptTypeName
		{
			get { return "dicttype"; }
		}

		public override bool IsExecutable { get; set; }

		public override bool IsReadOnly { get; set; }

		/// <summary>
		/// Stores value under key, replacing an existing entry.
		/// </summary>
		public void Push(PostScriptObject value, string key)
		{
			Store(value, key);
		}

		public void Push(PostScriptObject value, PostScriptObject key)
		{
			Store(value, NormalizeKey(key));
		}

		/// <summary>
		/// The value stored under key, or null.
		/// </summary>
		public PostScriptObject Lookup(string key)
		{
			return key == null ? null : List[key] as PostScriptObject;
		}

		public PostScriptObject Lookup(PostScriptObject key)
		{
			object normalized = NormalizeKey(key);
			return normalized == null ? null : List[normalized] as PostScriptObject;
		}

		public void Remove(PostScriptObject key)
		{
			if (IsReadOnly)
				throw new PostScriptParseException("invalidaccess: dictionary is read-only", "invalidaccess");
			object normalized = NormalizeKey(key);
			if (normalized != null)
				List.Remove(normalized);
		}

		/// <summary>
		/// A new dictionary with the same entries; later changes to either do not reach the other.
		/// </summary>
		public override PostScriptObject Copy()
		{
			var copy = new PostScriptDictionary(List.Count) { IsReadOnly = IsReadOnly, IsExecutable = IsExecutable };
			foreach (DictionaryEntry entry in List)
				copy.List.Add(entry.Key, entry.Value);
			return copy;
		}

		public override string ToString()
		{
			return "-dict " + List.Count.ToString(CultureInfo.InvariantCulture) + "-";
		}

		public override void Dump()
		{
			if (!ImportLog.BeginDump(this))
				return;
			ImportLog.WriteLine("<<");
			foreach (DictionaryEntry entry in List)
			{
				ImportLog.Write("  " + entry.Key + " ");
				if (entry.Value is PostScriptDictionary)
					ImportLog.Write(entry.Value.ToString());
				else
					((PostScriptObject)entry.Value).Dump();
				ImportLog.WriteLine("");
			}
			ImportLog.WriteLine(">>");
			ImportLog.EndDump(this);
		}

		private void Store(PostScriptObject value, object key)
		{
			if (key == null)
				throw new PostScriptParseException("typecheck: null dictionary key", "typecheck");
			if (IsReadOnly)
				throw new PostScriptParseException(string.Format(CultureInfo.InvariantCulture, "invalidaccess: cannot define {0} in a read-only dictionary", key), "invalidaccess");
			List[key] = value;
		}

		private static object NormalizeKey(PostScriptObject key)
		{
			switch (key)
			{
				case null:
					return null;
				case PostScriptName name:
					return name.Value;
				case PostScriptString str:
					return str.StringValue;
				case PostScriptNumber number:
					return number.DoubleValue;
				case PostScriptBool b:
					return b.Value;
				default:
					return key;
			}
		}

		/// <summary>
		/// Orders keys first by kind (text, number, boolean, object), then within the kind.
		/// </summary>
		private class KeyComparer : IComparer
		{
			public static readonly KeyComparer Instance = new KeyComparer();

			public int Compare(object x, object y)
			{
				int rankX = Rank(x), rankY = Rank(y);
				if (rankX != rankY)
					return rankX.CompareTo(rankY);
				switch (x)
				{
					case string s:
						return string.CompareOrdinal(s, (string)y);
					case double d:
						return d.CompareTo((double)y);
					case bool b:
						return b.CompareTo((bool)y);
					default:
						return ((IComparable)x).CompareTo(y);
				}
			}

			private static int Rank(object key)
			{
				if (key is string)
					return 0;
				if (key is double)
					return 1;
				if (key is bool)
					return 2;
				return 3;
			}
		}
	}
}
