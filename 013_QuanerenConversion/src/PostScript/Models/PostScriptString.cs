using System.IO;

namespace Quaneren.Conversion.PostScript.Models
{
	/// <summary>
	/// A PostScript string: a fixed-length, writable run of byte values kept as chars. Substrings
	/// (PostScriptSubString) share the characters of the string they were taken from, so a write
	/// through either is seen by both.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public class PostScriptString : PostScriptObject
	{
		private readonly char[] _chars;
		private readonly int _start;

		public PostScriptString(string str)
		{
			_chars = (str ?? string.Empty).ToCharArray();
			_start = 0;
			Length = _chars.Length;
		}

		protected PostScriptString(PostScriptString source, int start, int length)
		{
			if (start < 0 || length < 0 || start + length > source.Length)
				throw new PostScriptParseException("rangecheck: substring out of range", "rangecheck");
			_chars = source._chars;
			_start = source._start + start;
			Length = length;
		}

		public int Length { get; }

		public string StringValue
		{
			get { return new string(_chars, _start, Length); }
		}

		public char this[int index]
		{
			get
			{
				CheckIndex(index);
				return _chars[_start + index];
			}
			set
			{
				CheckIndex(index);
				if (IsReadOnly)
					throw new PostScriptParseException("invalidaccess: string is read-only", "invalidaccess");
				_chars[_start + index] = value;
			}
		}

		public override string GetPostScriptTypeName
		{
			get { return "stringtype"; }
		}

		public override bool IsExecutable { get; set; }

		public override bool IsReadOnly { get; set; }

		/// <summary>
		/// An executable string (made so by cvx) is scanned and run as PostScript; a literal one is
		/// pushed.
		/// </summary>
		public override void Execute(PostScriptContext postScriptContext)
		{
			if (!IsExecutable)
			{
				postScriptContext.Push(this);
				return;
			}

			var scanner = new PostScriptScanner(postScriptContext, new StringReader(StringValue));
			PostScriptObject obj;
			while ((obj = scanner.GetNextObject()) != null)
				postScriptContext.Execute(obj);
		}

		/// <summary>
		/// Strings are equal when they hold the same characters.
		/// </summary>
		public override bool Equals(object obj)
		{
			return obj is PostScriptString other && other.StringValue == StringValue;
		}

		public override int GetHashCode()
		{
			return StringValue.GetHashCode();
		}

		public override string ToString()
		{
			return "(" + StringValue + ")";
		}

		public override void Dump()
		{
			ImportLog.Write(ToString());
		}

		private void CheckIndex(int index)
		{
			if (index < 0 || index >= Length)
				throw new PostScriptParseException("rangecheck: string index out of range", "rangecheck");
		}
	}

	/// <summary>
	/// A view of part of another string, sharing its characters.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public class PostScriptSubString : PostScriptString
	{
		public PostScriptSubString(PostScriptString source, int start, int length)
			: base(source, start, length)
		{
		}
	}
}
