/*
 * Presents a text entity as an entry in an element list. It supplies the Text image key, a
 * localized name, a details line that quotes the text and then gives the font name, and an error
 * flag that is raised when the text is blank.
 */
using System.Reflection;
using System.Windows;

using Quaneren.Core.Entities;

using Quaneren.Presentation.Core.Properties;

#pragma warning disable 1591 // Missing XML comment

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Font
{
    [Obfuscation(Exclude = true)]
    public class FontElement : BaseElement
    {
        private readonly FontEntity _entity;

        public FontElement(IToolHost host, FontEntity entity)
            : base(host, entity)
        {
            _entity = entity;
        }

        public override string ImageName
        {
            get { return "Text"; }
        }

        public string Name
        {
            get { return Resources.Font; }
        }

        public string Details
        {
            get
            {
                // Only strings are inserted, so no culture argument is needed. Text Hello set in
                // Arial gives "Hello", Arial.
                return string.Format("\"{0}\", {1}", _entity.Text, _entity.Font.Name);
            }
        }

        public override Visibility ErrorsVisibility
        {
            get
            {
                // Null, empty and whitespace-only text all count as blank, so a string of spaces
                // also shows the error.
                return string.IsNullOrWhiteSpace(_entity.Text) ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}

#pragma warning restore 1591
