/*
 * Separator tool fixed to vertical orientation by passing true as isVertical.
 */
namespace Quaneren.PrintedGraphics.Editor.Tools.Separators
{
   public sealed class AddVerticalSeparatorTool : AddSeparatorTool
   {
      public AddVerticalSeparatorTool(IPrintedGraphicsEditor editor) : base(editor, true)
      {

      }
   }
}
