/*
 * Separator tool fixed to horizontal orientation by passing false as isVertical.
 */
namespace Quaneren.PrintedGraphics.Editor.Tools.Separators
{
   public sealed class AddHorizontalSeparatorTool : AddSeparatorTool
   {
      public AddHorizontalSeparatorTool(IPrintedGraphicsEditor editor) : base(editor, false)
      {

      }

   }
}
