/*
 * Returns the cursor that BindCursorExtension yields for "Rotate", looked up on every read.
 */
using System.Windows.Input;
using Quaneren.Presentation.Core.MarkupExtensions;

namespace Quaneren.Presentation.Core.CursorsPlus
{
	public static class Rotate
	{
		public static Cursor Cursor
		{
			get
			{
				return (Cursor)BindCursorExtension.Get("Rotate");
			}
		}
	}
}
