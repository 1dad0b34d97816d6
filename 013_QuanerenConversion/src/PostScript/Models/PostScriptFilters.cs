using System.Collections.Generic;

namespace Quaneren.Conversion.PostScript.Models
{
	/// <summary>
	/// A decoding filter: reads encoded data from a source file and hands on the decoded bytes.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public abstract class PostScriptDecodeFilter : PostScriptFile
	{
		private readonly Queue<int> _decoded = new Queue<int>();
		private bool _ended;

		protected PostScriptDecodeFilter(PostScriptFile source)
		{
			Source = source;
		}

		protected PostScriptFile Source { get; }

		/// <summary>
		/// Decodes the next group of source data into output; false at the end of the data.
		/// </summary>
		protected abstract bool DecodeNext(Queue<int> output);

		public override int ReadCore()
		{
			while (_decoded.Count == 0)
			{
				if (_ended || !DecodeNext(_decoded))
				{
					_ended = true;
					if (_decoded.Count == 0)
						return -1;
				}
			}
			return _decoded.Dequeue();
		}

		/// <summary>
		/// The next source character that is not white space, or -1.
		/// </summary>
		protected int ReadNonWhiteSpace()
		{
			int c;
			do
			{
				c = Source.Read();
			} while (c == ' ' || c == '\t' || c == '\r' || c == '\n' || c == '\f' || c == 0);
			return c;
		}
	}

	/// <summary>
	/// ASCII85Decode: groups of five characters '!'..'u' give four bytes, 'z' gives four zero
	/// bytes, and "~>" ends the data (a final short group of n characters gives n - 1 bytes).
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public class PostScriptASCII85Filter : PostScriptDecodeFilter
	{
		public PostScriptASCII85Filter(PostScriptFile source) : base(source)
		{
		}

		protected override bool DecodeNext(Queue<int> output)
		{
			var group = new int[5];
			int n = 0;
			while (n < 5)
			{
				int c = ReadNonWhiteSpace();
				if (c < 0 || c == '~')
					break;
				if (c == 'z' && n == 0)
				{
					for (int i = 0; i < 4; i++)
						output.Enqueue(0);
					return true;
				}
				if (c < '!' || c > 'u')
					throw new PostScriptParseException("ioerror: invalid ASCII85 character", "ioerror");
				group[n++] = c - '!';
			}

			if (n == 0)
				return false;

			for (int i = n; i < 5; i++)
				group[i] = 'u' - '!';
			long value = 0;
			for (int i = 0; i < 5; i++)
				value = value * 85 + group[i];
			int bytes = n == 5 ? 4 : n - 1;
			for (int i = 0; i < bytes; i++)
				output.Enqueue((int)((value >> (24 - 8 * i)) & 0xFF));
			return n == 5;
		}
	}

	/// <summary>
	/// ASCIIHexDecode: pairs of hexadecimal digits give one byte each, white space is skipped and
	/// '>' ends the data (a final lone digit is taken as followed by 0).
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public class PostScriptASCIIHexFilter : PostScriptDecodeFilter
	{
		public PostScriptASCIIHexFilter(PostScriptFile source) : base(source)
		{
		}

		protected override bool DecodeNext(Queue<int> output)
		{
			int high = -1;
			while (true)
			{
				int c = ReadNonWhiteSpace();
				if (c < 0 || c == '>')
				{
					if (high >= 0)
						output.Enqueue(high * 16);
					return false;
				}
				int digit = HexDigit(c);
				if (digit < 0)
					throw new PostScriptParseException("ioerror: invalid hexadecimal character", "ioerror");
				if (high < 0)
				{
					high = digit;
					continue;
				}
				output.Enqueue(high * 16 + digit);
				return true;
			}
		}
	}

	/// <summary>
	/// RunLengthDecode: a length byte 0..127 is followed by that many plus one literal bytes, a
	/// length byte 129..255 by one byte repeated 257 minus length times, and 128 ends the data.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public class PostScriptRunLengthFilter : PostScriptDecodeFilter
	{
		public PostScriptRunLengthFilter(PostScriptFile source) : base(source)
		{
		}

		protected override bool DecodeNext(Queue<int> output)
		{
			int length = Source.Read();
			if (length < 0 || length == 128)
				return false;
			if (length < 128)
			{
				for (int i = 0; i <= length; i++)
				{
					int c = Source.Read();
					if (c < 0)
						return false;
					output.Enqueue(c);
				}
				return true;
			}

			int value = Source.Read();
			if (value < 0)
				return false;
			for (int i = 0; i < 257 - length; i++)
				output.Enqueue(value);
			return true;
		}
	}

	/// <summary>
	/// Stands for a filter whose decoding is not supported (CCITTFax, DCT, LZW): it has no data.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public class PostScriptEmptyFilter : PostScriptFile
	{
		public override int ReadCore()
		{
			return -1;
		}
	}
}
