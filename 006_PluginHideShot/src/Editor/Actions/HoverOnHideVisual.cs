/*
 * Hover action that empties the hit tester's cache whenever the editor's element collection
 * changes, so hover tests are not answered from entries built before the change.
 */
using Quaneren.Presentation.Imaging;
using Quaneren.Presentation.Imaging.Actions;
using System;

namespace Plugin.HideShot.Editor.Actions
{
    public class HoverOnHideVisual : HoverOnVisual
    {
        public HoverOnHideVisual(IEditor editor) : base(editor)
        {
            editor.ElementCollectionChanged += 
                Editor_ElementCollectionChanged;
        }

        private void Editor_ElementCollectionChanged(object sender, EventArgs e)
        {
            Editor.HitTester.ClearCache();
        }
    }
}
