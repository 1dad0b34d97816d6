/*
 * Hover action that clears the editor's hit-test cache each time the element collection changes,
 * so later hover hit tests are not answered from entries recorded for the previous set of
 * elements.
 */
using System;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Imaging;
using Quaneren.Presentation.Imaging.Actions;

namespace Quaneren.PrintedGraphics.Editor.Actions
{
  public class HoverOnGraphicsVisual : HoverOnVisual
  {
    public HoverOnGraphicsVisual(IEditor editor) : base(editor)
    {
      editor.ElementCollectionChanged += Editor_ElementCollectionChanged;
    }

    private void Editor_ElementCollectionChanged(object sender, EventArgs e)
    {
      Editor.HitTester.ClearCache();
    }
  }
}
