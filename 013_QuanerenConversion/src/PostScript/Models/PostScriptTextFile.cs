/*
 * Adapts a TextReader into a PostScript file object, counting each character read in _offset so
 * that Seek can reposition a seekable StreamReader; other readers fall back to the base Seek.
 */
using System.IO;

namespace Quaneren.Conversion.PostScript.Models
{
	[System.Reflection.Obfuscation(Exclude = true)]
	public class PostScriptTextFile : PostScriptFile
	{
		private readonly TextReader _tr;
		private long _offset;

		public PostScriptTextFile(TextReader tr)
		{
			_tr = tr;
		}

		public TextReader TextReader
		{
			get { return _tr; }
		}

		public override bool Seek(long offset)
		{
			if (_tr is StreamReader)
			{
				StreamReader stream = _tr as StreamReader;
				if (!stream.BaseStream.CanSeek)
				{
					return base.Seek(offset);
				}
				// The offset is added to the running count: _offset 10 and offset 5 seek the base
				// stream to 15, and buffered text is discarded so the next Read starts there.
				stream.BaseStream.Seek(_offset + offset, System.IO.SeekOrigin.Begin);
				stream.DiscardBufferedData();
				_offset += offset;
				return true;
			}
			return base.Seek(offset);
		}

		public override int ReadCore()
		{
			_offset++;
			return _tr.Read();
		}

		public override bool IsReadOnly { get; set; }

		public override void Dump()
		{
			ImportLog.Write("file");
		}

		public override void Close()
		{
			_tr.Close();
			base.Close();
		}
	}
}
