/*
 * Item model for a pattern tooltip that pairs a template with one of its patterns and exposes
 * display text for that pattern.
 */
using Quaneren.Core;
using Quaneren.Presentation.Core.Properties;
using Templates.Engine;

namespace Plugin.Templates.UI.Presentation
{
    public class PatternInfoTipItem : ObservableObject
    {
        public PatternInfoTipItem( Template template, TemplatePattern pattern )
        {
            // Both arguments are required, and if either is null the constructor throws before any
            // property is set.
            if ( template == null || pattern == null )
                throw new System.NullReferenceException( "A required dependency was null." );

            Template = template;
            Pattern = pattern;
            // Name is fixed at construction as the pattern's name, or the empty-name label when
            // that name is null, empty or whitespace, so a later rename of the pattern is not
            // picked up.
            Name = GetNameString();
        }

        public Template Template
        {
            get;
        }

        public TemplatePattern Pattern
        {
            get;
        }

        private string GetNameString()
        {
            if ( !string.IsNullOrWhiteSpace( Pattern.Name ) )
                return Pattern.Name;

            return Resources.EmptyNameLabel;
        }

        public string Name { get; }

        /// <summary>
        /// Formatted again on every read, so it follows the pattern's current control count.
        /// </summary>
        public string ControlCount => string.Format( Properties.Resources.ControlCountLabel, Pattern.Controls.ControlCount );
    }
}
