/*
 * Implements filter: pops the filter name, builds a readable source over the string, file or
 * procedure below it and pushes a filter object. SubFileDecode pushes the bounded source itself;
 * the ASCII85, ASCIIHex and run-length names wrap the source in their decoders; the CCITTFax, DCT
 * and LZW names read their source to its end and push an empty filter. Any other name raises a
 * parse error.
 */
using System.Globalization;
using Quaneren.Conversion.PostScript.Models;
using Quaneren.Conversion.PostScript.Procedures;

namespace Quaneren.Conversion.PostScript.Operators
{
	[BuiltInOperator("filter")]
	[System.Reflection.Obfuscation(Exclude = true)]
	public class FilterOperator : Operator
	{
		public override void Execute(PostScriptContext postScriptContext)
		{
			var name = postScriptContext.PopName();
			switch (name.Value)
			{
				case "SubFileDecode": SubFileDecode(postScriptContext); break;
				case "ASCII85Decode": ASCII85Decode(postScriptContext); break;
				case "ASCIIHexDecode": ASCIIHexDecode(postScriptContext); break;
				case "RunLengthDecode": RunLengthDecode(postScriptContext); break;
				case "CCITTFaxDecode": EmptyDecode(postScriptContext); break;
				case "DCTDecode": EmptyDecode(postScriptContext); break;
				case "LZWDecode": EmptyDecode(postScriptContext); break;
				default:
					throw new PostScriptParseException(string.Format(CultureInfo.InvariantCulture,
						"Filter {0} not implemented.", name));
			}
		}

		private PostScriptFile GetFileSource(PostScriptObject obj, PostScriptContext postScriptContext,
			int eodIn, PostScriptString strEod)
		{
			// An empty end string together with a count of 0 turns into -1; otherwise the count
			// passes through, so SubFileDecode with 0 and a non-empty end string keeps 0.
			var eod = strEod.Length == 0 && eodIn == 0 ? -1 : eodIn;
			PostScriptFile file;
			if (obj is PostScriptString)
			{
				file = new PostScriptFileFromString(obj as PostScriptString, eod, strEod);
			}
			else if (obj is PostScriptFile)
			{
				file = new PostScriptFileFromFile(obj as PostScriptFile, eod, strEod);
			}
			else if (obj is PostScriptProcedure)
			{
				file = new PostScriptFileFromProc(obj as PostScriptProcedure, eod, strEod, postScriptContext);
			}
			else
			{
				throw new PostScriptParseException(string.Format("Expected string|file|proc, Got \"{0}\"", obj));
			}
			return file;
		}

		private void SubFileDecode(PostScriptContext postScriptContext)
		{
			// The top is popped and pushed back only to look at it: a dictionary on top is the LL3
			// parameter form, which is rejected.
			var ops = postScriptContext.Pop();

			// LL3 extension?
			if (ops is PostScriptDictionary)
			{
				throw new PostScriptParseException("LL3 extensions of SubFileDecode not implemented.");
			}
			postScriptContext.Push(ops);

			var strEod = postScriptContext.PopString();
			var num = postScriptContext.PopNumber();
			// Operands sit as source, count and end string from bottom to top; a dictionary found
			// under the count is logged and skipped so the object beneath it becomes the source.
			ops = postScriptContext.Pop();

			// LL3 extension?
			if (ops is PostScriptDictionary)
			{
				ImportLog.WriteLine("Possible LL3 error with SubFileDecode dictionary.");
				ops = postScriptContext.Pop();
			}

			// A real count is truncated toward zero by the int cast, so 2.7 becomes 2.
			var file = GetFileSource(ops, postScriptContext, (int) num.DoubleValue, strEod);
			postScriptContext.Push(file);
		}

		private void ASCII85Decode(PostScriptContext postScriptContext)
		{
			// ASCII85 and ASCIIHex sources are both given count 1 and the end string "~>".
			var pFile = GetFileSource(postScriptContext.Pop(), postScriptContext, 1, new PostScriptString("~>"));
			var filter = new PostScriptASCII85Filter(pFile);
			postScriptContext.Push(filter);
		}

		private void ASCIIHexDecode(PostScriptContext postScriptContext)
		{
			var pFile = GetFileSource(postScriptContext.Pop(), postScriptContext, 1, new PostScriptString("~>"));
			var filter = new PostScriptASCIIHexFilter(pFile);
			postScriptContext.Push(filter);
		}

		private void RunLengthDecode(PostScriptContext postScriptContext)
		{
			var pFile = GetFileSource(postScriptContext.Pop(), postScriptContext, -1, new PostScriptString(""));
			var filter = new PostScriptRunLengthFilter(pFile);
			postScriptContext.Push(filter);
		}

		private void EmptyDecode(PostScriptContext postScriptContext)
		{
			// An optional parameter dictionary above the source is dropped.
			var ob1 = postScriptContext.Pop();
			if (ob1 is PostScriptDictionary)
			{
				ob1 = postScriptContext.Pop();
			}
			var file = GetFileSource(ob1, postScriptContext, -1, new PostScriptString(""));

			// A source that is itself an empty filter is not read again.
			if (!(ob1 is PostScriptEmptyFilter))
			{
				// empty the file contents
				try
				{
					// Reading stops when Read returns a negative value; a parse error whose
					// message is "EOF!" also ends it, and any other parse error propagates.
					while (file.Read() >= 0)
					{
					}
				}
				catch (PostScriptParseException ex)
				{
					if (ex.Message != "EOF!")
					{
						throw;
					}
				}
			}

			var filter = new PostScriptEmptyFilter();
			postScriptContext.Push(filter);
		}
	}
}
