using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Quaneren.Conversion.Gbr {
	/// <summary>
	/// A command is considered to be anything separated by a delimiter ( '*', CR, LF )
	/// This class is used to efficiently read-parse the Gerber file by only materializing relevant commands
	/// into memory instead of the entire file.
	/// </summary>
	internal class GerberCommandParser {
		private readonly FileStream _file;
		private readonly StringBuilder _buffer;
		private int _totalBytesRead;	
		private readonly char[] _delimiters;
		private const int BufferSize = 8192;

		public GerberCommandParser(FileStream file) {
			_file = file;
			_buffer = new StringBuilder(BufferSize + 64);
			_totalBytesRead = 0;
			_delimiters = new[] { '*', '\r', '\n'};
		}

		public string NextCommand() {
			string command = "";

			int delimiterIndex = _buffer.IndexOfAny(_delimiters);

			// Only reads more when no delimiter is buffered, so the buffer holds at most one
			// unfinished command plus one 8192-byte block.
			if(delimiterIndex < 0 && _totalBytesRead < _file.Length) {
				byte[] tmp = new byte[BufferSize];

				int bytesRead = _file.Read(tmp, 0, BufferSize);
				_totalBytesRead += bytesRead;
				// A multi-byte UTF-8 character split across two reads is decoded separately in
				// each half.
				_buffer.Append(Encoding.UTF8.GetString(tmp, 0, bytesRead));

				// Delimit any leading delimiters if there are several in the beginning
				while(_buffer.Length > 0 && _delimiters.Contains(_buffer[0])) { _buffer.Remove(0, 1); }

				delimiterIndex = _buffer.IndexOfAny(_delimiters);
			}
			
			// Command found
			if(delimiterIndex > 0) {
				command = _buffer.ToString(0, delimiterIndex);
				_buffer.Remove(0, delimiterIndex+1);

				// Delimit any trailing delimiters if there are several
				while(_buffer.Length > 0 && _delimiters.Contains(_buffer[0])) { _buffer.Remove(0, 1); }
			}

			return command;
		}
	}

	
	/// <summary>
	/// Adds an extension ( basically a static method pretending to be a non-static method ) to the StringBuilder
	/// class for searching a range of chars as opposed to the built-in method that only allows for Strings.
	/// </summary>
	internal static class StringBuilderSearching {
		public static int IndexOfAny(this StringBuilder sb, char[] chars) {
			if (sb == null || chars == null) {
				throw new ArgumentNullException();
			}
			// An empty char set is reported as a match at index zero.
			if (chars.Length == 0) {
				return 0;
			}
			for (int i = 0; i < sb.Length; i++) {
				if (chars.Contains(sb[i])) {
					// match found
					return i;
				}
			}
			return -1; // nothing found
		}
	}
}
