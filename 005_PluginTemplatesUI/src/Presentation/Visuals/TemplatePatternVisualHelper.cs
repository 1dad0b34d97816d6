/*
 * Bundles the per-pattern rendering inputs into one immutable value: a scale factor and flags for
 * seams, selection, applied variables and visibility. Every property is get-only and set once in
 * the constructor. Being a struct, it is copied when passed, and
 * default(TemplatePatternVisualHelper) has a ScaleFactor of 0 and every flag false.
 */
using Quaneren.Core;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Plugin.Templates.UI.Presentation.Editor;
using Plugin.Templates.UI.Settings;
using SharpDX;
using Templates.Engine;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Adjusters;
using Templates.Engine.Controls.Enhancers;
using Templates.Engine.Controls.Modifiers;
using Transform2d = Quaneren.Core.Geometry.Transform2d;

namespace Plugin.Templates.UI.Presentation.Visuals
{
    public struct TemplatePatternVisualHelper
    {
        public TemplatePatternVisualHelper(float scaleFactor, bool showSeams, bool isSelected, bool variablesApplied, bool isVisible)
        {
            ScaleFactor = scaleFactor;
            ShowSeams = showSeams;
            IsSelected = isSelected;
            VariablesApplied = variablesApplied;
            IsVisible = isVisible;
        }

        public float ScaleFactor { get; }
        public bool ShowSeams { get; }
        public bool IsSelected { get; }
        public bool VariablesApplied { get; }
        public bool IsVisible { get; }
    }
}
