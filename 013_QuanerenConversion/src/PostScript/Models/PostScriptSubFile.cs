using System.Collections.Generic;
using Quaneren.Conversion.PostScript.Procedures;

namespace Quaneren.Conversion.PostScript.Models
{
	/// <summary>
	/// A file reading from another data source and ending as SubFileDecode does: with an empty EOD
	/// string, after eod characters (a negative eod reads to the end of the source); with an EOD
	/// string, eod occurrences of it are passed through and the data ends just before the next.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public abstract class PostScriptSubFile : PostScriptFile
	{
		private readonly int _eod;
		private readonly string _eodString;
		private readonly List<int> _ahead = new List<int>();
		private int _passThrough;
		private int _occurrences;
		private long _count;
		private bool _ended;

		protected PostScriptSubFile(int eod, PostScriptString strEod)
		{
			_eod = eod;
			_eodString = strEod?.StringValue ?? string.Empty;
		}

		/// <summary>
		/// The next character of the source, or -1 at its end.
		/// </summary>
		protected abstract int ReadSource();

		public override int ReadCore()
		{
			if (_ended)
				return -1;

			if (_eod < 0 || _eodString.Length == 0)
			{
				if (_eod >= 0 && _count >= _eod)
					return End();
				int c = ReadSource();
				if (c < 0)
					return End();
				_count++;
				return c;
			}

			if (_passThrough > 0)
			{
				_passThrough--;
				return Next();
			}

			while (_ahead.Count < _eodString.Length)
			{
				int c = ReadSource();
				if (c < 0)
					break;
				_ahead.Add(c);
			}

			if (StartsWithEod())
			{
				if (_occurrences >= _eod)
					return End();
				_occurrences++;
				_passThrough = _eodString.Length - 1;
			}
			return Next();
		}

		private bool StartsWithEod()
		{
			if (_ahead.Count < _eodString.Length)
				return false;
			for (int i = 0; i < _eodString.Length; i++)
			{
				if (_ahead[i] != _eodString[i])
					return false;
			}
			return true;
		}

		private int Next()
		{
			if (_ahead.Count == 0)
				return End();
			int c = _ahead[0];
			_ahead.RemoveAt(0);
			return c;
		}

		private int End()
		{
			_ended = true;
			return -1;
		}
	}

	/// <summary>
	/// Reads the characters of a string.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public class PostScriptFileFromString : PostScriptSubFile
	{
		private readonly PostScriptString _source;
		private int _position;

		public PostScriptFileFromString(PostScriptString source, int eod, PostScriptString strEod)
			: base(eod, strEod)
		{
			_source = source;
		}

		protected override int ReadSource()
		{
			return _position < _source.Length ? _source[_position++] : -1;
		}
	}

	/// <summary>
	/// Reads another file.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public class PostScriptFileFromFile : PostScriptSubFile
	{
		private readonly PostScriptFile _source;

		public PostScriptFileFromFile(PostScriptFile source, int eod, PostScriptString strEod)
			: base(eod, strEod)
		{
			_source = source;
		}

		protected override int ReadSource()
		{
			return _source.Read();
		}
	}

	/// <summary>
	/// Reads the strings a procedure returns: the procedure is run each time the last string is
	/// used up, and an empty string ends the data.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public class PostScriptFileFromProc : PostScriptSubFile
	{
		private readonly PostScriptProcedure _procedure;
		private readonly PostScriptContext _postScriptContext;
		private PostScriptString _current;
		private int _position;
		private bool _sourceEnded;

		public PostScriptFileFromProc(PostScriptProcedure procedure, int eod, PostScriptString strEod, PostScriptContext postScriptContext)
			: base(eod, strEod)
		{
			_procedure = procedure;
			_postScriptContext = postScriptContext;
		}

		protected override int ReadSource()
		{
			while (!_sourceEnded && (_current == null || _position >= _current.Length))
			{
				_postScriptContext.Execute(_procedure);
				_current = _postScriptContext.PopString();
				_position = 0;
				if (_current.Length == 0)
					_sourceEnded = true;
			}
			return _sourceEnded ? -1 : _current[_position++];
		}
	}
}
