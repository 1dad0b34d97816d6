/*
 * Shows one Pattern of a project file in the product editor, falling back to the no-name label for
 * a blank or whitespace name; its selection changes go to the owning UiFile's pattern-selection
 * handler.
 */
using System.Reflection;
using Quaneren.Core;
using Quaneren.Presentation.Core.Controls;
using Workflow.Properties;

namespace Workflow.ProductCreate
{
    using Resources = global::Workflow.Properties.Resources;

    [Obfuscation(Exclude = true)]
    public class UiPattern : UiFileItem
    {
        public UiPattern(UiFile parent, Pattern pattern) : base(parent)
        {
            Pattern = pattern;
            PatternImageConfiguration = new UniformPatternImageConfiguration(parent, pattern);
        }

        public Pattern Pattern { get; }

        public string Name => string.IsNullOrWhiteSpace(Pattern.Name) ? Resources.NoNameLabel : Pattern.Name;

        public UniformPatternImageConfiguration PatternImageConfiguration { get; }

        /// <summary>
        /// A fresh list on every read, so a drag takes whichever patterns of the file are selected
        /// right then.
        /// </summary>
        public override object DropData => new SelectedPatternList(Parent.Project, Parent.GetSelectedUiPatterns());

        protected override void OnSelectionChanged()
        {
            Parent.PatternSelectionChanged();
        }
    }
}
