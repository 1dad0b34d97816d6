/*
 * Implements realtime by pushing Environment.TickCount, the system's elapsed milliseconds as an
 * int.
 */
namespace Quaneren.Conversion.PostScript.Operators
{
	[BuiltInOperator("realtime")]
	[System.Reflection.Obfuscation(Exclude = true)]
	public class RealTimeOperator : Operator
	{
		public override void Execute(PostScriptContext postScriptContext)
		{
			postScriptContext.Push(System.Environment.TickCount);
		}
	}
}
