/*
 * Implements string, search and anchorsearch. string creates a NUL-filled string of a given
 * length; search and anchorsearch split a string around the first ordinal match of a seek string.
 * Their results are PostScriptSubString views over the source string, not new strings, and on no
 * match the source string is pushed back with false.
 */
using System;
using Quaneren.Conversion.PostScript.Models;

namespace Quaneren.Conversion.PostScript.Operators
{
	public abstract class StringOperator : Operator
	{
		protected StringOperator()
		{
		}
	}

	[BuiltInOperator("string")]
	public class CreateStringOperator : Operator
	{
		public override void Execute(PostScriptContext postScriptContext)
		{
			int amt = postScriptContext.PopNonNegativeInteger();
			// A length of 3 gives three NUL characters; 0 gives an empty string.
			string str = new string('\0', amt);
			postScriptContext.Push(new PostScriptString(str));
		}
	}

	[BuiltInOperator("search")]
	public class SearchStringOperator : StringOperator
	{
		// string seek search - 
		// string seek post match true
		// string false
		public override void Execute(PostScriptContext postScriptContext)
		{
			PostScriptString seek = postScriptContext.PopString();
			PostScriptString strSrc = postScriptContext.PopString();

			// (abcde) (cd) search finds ind 2 and pushes post (e) from 4 with length 1, match (cd)
			// from 2, pre (ab) from 0, then true on top. An empty seek matches at 0, giving the
			// whole string as post and empty match and pre.
			int ind = strSrc.StringValue.IndexOf(seek.StringValue, StringComparison.Ordinal);
			if (ind >= 0)
			{
				postScriptContext.Push(new PostScriptSubString(strSrc, seek.Length + ind, strSrc.Length - seek.Length - ind));
				postScriptContext.Push(new PostScriptSubString(strSrc, ind, seek.Length));
				postScriptContext.Push(new PostScriptSubString(strSrc, 0, ind));
				postScriptContext.Push(true);
			}
			else
			{
				postScriptContext.Push(strSrc);
				postScriptContext.Push(false);
			}
		}
	}

	[BuiltInOperator("anchorsearch")]
	public class AnchorSearchStringOperator : StringOperator
	{
		// search for a seek str at the beginning of the string.
		public override void Execute(PostScriptContext postScriptContext)
		{
			PostScriptString seek = postScriptContext.PopString();
			PostScriptString strSrc = postScriptContext.PopString();

			// (abc) (ab) anchorsearch pushes post (c), then match (ab), then true; the match must
			// start at index 0.
			if (strSrc.StringValue.StartsWith(seek.StringValue, StringComparison.Ordinal))
			{
				postScriptContext.Push(new PostScriptSubString(strSrc, seek.Length, strSrc.Length - seek.Length));
				postScriptContext.Push(new PostScriptSubString(strSrc, 0, seek.Length));
				postScriptContext.Push(true);
			}
			else
			{
				postScriptContext.Push(strSrc);
				postScriptContext.Push(false);
			}
		}
	}
}
