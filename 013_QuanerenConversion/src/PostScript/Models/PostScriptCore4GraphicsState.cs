/*
 * Declares a graphics-state subclass that adds nothing and passes its matrix straight to the base
 * constructor.
 */
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace Quaneren.Conversion.PostScript.Models

{
	[System.Reflection.Obfuscation(Exclude = true)]
	public class PostScriptCore4GraphicsState : PostScriptGraphicsState
	{
		public PostScriptCore4GraphicsState(PostScriptMatrix m) : base(m)
		{
		}
	}
}
