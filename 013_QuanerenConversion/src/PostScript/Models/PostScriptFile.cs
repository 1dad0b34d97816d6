using System.Collections.Generic;

namespace Quaneren.Conversion.PostScript.Models
{
	/// <summary>
	/// An input file object. Subclasses supply the characters through ReadCore, which returns -1
	/// at end of data; Read adds a push-back buffer (Unread) for the scanner's look-ahead. An
	/// executable file (cvx) is run as PostScript when executed.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public abstract class PostScriptFile : PostScriptObject
	{
		private readonly Stack<int> _pushedBack = new Stack<int>();

		public override string GetPostScriptTypeName
		{
			get { return "filetype"; }
		}

		public override bool IsExecutable { get; set; }

		public override bool IsReadOnly { get; set; }

		public bool IsClosed { get; private set; }

		/// <summary>
		/// The next character from the underlying data, or -1 at its end.
		/// </summary>
		public abstract int ReadCore();

		/// <summary>
		/// The next character, or -1 at end of file or once the file is closed.
		/// </summary>
		public int Read()
		{
			if (_pushedBack.Count > 0)
				return _pushedBack.Pop();
			if (IsClosed)
				return -1;
			return ReadCore();
		}

		/// <summary>
		/// Puts a character back so that the next Read returns it.
		/// </summary>
		public void Unread(int c)
		{
			if (c >= 0)
				_pushedBack.Push(c);
		}

		/// <summary>
		/// Skips offset characters forward; false when the data ends first.
		/// </summary>
		public virtual bool Seek(long offset)
		{
			for (long i = 0; i < offset; i++)
			{
				if (Read() < 0)
					return false;
			}
			return true;
		}

		/// <summary>
		/// For an input file: reads and discards the rest of the data.
		/// </summary>
		public virtual void Flush()
		{
			while (Read() >= 0)
			{
			}
		}

		public virtual void Close()
		{
			_pushedBack.Clear();
			IsClosed = true;
		}

		/// <summary>
		/// Fills str from the start with the next characters and returns the filled part; it is
		/// shorter than str when the file ends first.
		/// </summary>
		public PostScriptString ReadString(PostScriptString str)
		{
			int n = 0;
			while (n < str.Length)
			{
				int c = Read();
				if (c < 0)
					break;
				str[n++] = (char) c;
			}
			return new PostScriptSubString(str, 0, n);
		}

		/// <summary>
		/// Reads pairs of hexadecimal digits (other characters are skipped) into str as bytes and
		/// returns the filled part; it is shorter than str when the file ends first.
		/// </summary>
		public PostScriptString ReadHexString(PostScriptString str)
		{
			int n = 0;
			int high = -1;
			while (n < str.Length)
			{
				int c = Read();
				if (c < 0)
					break;
				int digit = HexDigit(c);
				if (digit < 0)
					continue;
				if (high < 0)
				{
					high = digit;
				}
				else
				{
					str[n++] = (char) (high * 16 + digit);
					high = -1;
				}
			}
			return new PostScriptSubString(str, 0, n);
		}

		/// <summary>
		/// Reads one line (ended by \n, \r or \r\n, which is not stored) into str; result is the
		/// filled part. Returns true when the file ended before an end of line was found.
		/// </summary>
		public bool ReadLine(PostScriptString str, out PostScriptString result)
		{
			int n = 0;
			bool endOfFile = false;
			while (true)
			{
				int c = Read();
				if (c < 0)
				{
					endOfFile = true;
					break;
				}
				if (c == '\n')
					break;
				if (c == '\r')
				{
					int next = Read();
					if (next != '\n')
						Unread(next);
					break;
				}
				if (n >= str.Length)
					throw new PostScriptParseException("rangecheck: line longer than string", "rangecheck");
				str[n++] = (char) c;
			}
			result = new PostScriptSubString(str, 0, n);
			return endOfFile;
		}

		/// <summary>
		/// An executable file is interpreted to its end; a literal one is pushed.
		/// </summary>
		public override void Execute(PostScriptContext postScriptContext)
		{
			if (!IsExecutable)
			{
				postScriptContext.Push(this);
				return;
			}
			new PostScriptScanner(postScriptContext).Run(this);
		}

		public override void Dump()
		{
			ImportLog.Write("file");
		}

		protected static int HexDigit(int c)
		{
			if (c >= '0' && c <= '9')
				return c - '0';
			if (c >= 'a' && c <= 'f')
				return c - 'a' + 10;
			if (c >= 'A' && c <= 'F')
				return c - 'A' + 10;
			return -1;
		}
	}
}
