using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Quaneren.Presentation.Core.MarkupExtensions
{
    /// <summary>
    /// Markup extension class which provides an extended ToolTip on back stage buttons.
    /// </summary>
    public class BackStageToolTip : MarkupExtension
    {
        private readonly string _description;
        private readonly string _hotKeys;

        #region "Constructors"

        /// <summary>
        /// Creates a back stage tooltip extension with the tooltip string.
        /// </summary>
        public BackStageToolTip(string description)
            : this(description, null, null, null)
        {
        }

        /// <summary>
        /// Creates a back stage tooltip extension with the tooltip string and hotkey combination.
        /// </summary>
        public BackStageToolTip(string description, string hotKey)
            : this(description, null, null, hotKey)
        {
        }

        /// <summary>
        /// Creates a back stage tooltip extension with the tooltip string and hotkey combination.
        /// </summary>
        public BackStageToolTip(string description, string modifier, string hotKey)
            : this(description, modifier, null, hotKey)
        {
        }

        /// <summary>
        /// Creates a back stage tooltip extension with the tooltip string and hotkey combination.
        /// </summary>
        public BackStageToolTip(string description, string modifier1 = null, string modifier2 = null, string hotKey = null)
        {
            _description = description;
            if (string.IsNullOrWhiteSpace(hotKey))
            {
                return;
            }

            // Builds text such as "Ctrl+Shift+S". Blank modifiers are skipped, so no stray '+'
            // appears.
            StringBuilder keyBuilder = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(modifier1))
            {
                keyBuilder.Append(modifier1);
                keyBuilder.Append('+');
            }

            if (!string.IsNullOrWhiteSpace(modifier2))
            {
                keyBuilder.Append(modifier2);
                keyBuilder.Append('+');
            }

            keyBuilder.Append(hotKey);

            _hotKeys = keyBuilder.ToString();
        }

        #endregion

        /// <summary>
        /// Returns object that is set as value of the target property for this markup extension.
        /// Since the string value comes from XAML file, the <paramref name="serviceProvider" />
        /// argument defines the context of the XAML file.
        /// From the serviceProvider you could inspect if the string came from resources, style etc.
        /// This in combination wuth binding allows us to do very nice things indeed.
        /// Output value could be instance of the <see cref="MarkupExtension">markup extension</see>.
        /// </summary>
        /// <param name="serviceProvider">Object which can provide services for the markup extension.</param>
        /// <returns>The object value to set on the property where the extension is applied.</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            StringBuilder toolTipContentBuilder = new StringBuilder();
            toolTipContentBuilder.Append(_description);

            if (!string.IsNullOrWhiteSpace(_hotKeys))
            {
                // The key text goes in parentheses after the description, for example "Save
                // (Ctrl+S)".
                toolTipContentBuilder.Append(" (" + _hotKeys + ")");
            }

            // A new ToolTip is created for each use, because one visual cannot have two parents.
            // The ToolTip opens at the mouse position.
            return new ToolTip()
            {
                Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse,
                Content = new TextBlock()
                {
                    Text = toolTipContentBuilder.ToString()
                }
            };
        }
    }
}
