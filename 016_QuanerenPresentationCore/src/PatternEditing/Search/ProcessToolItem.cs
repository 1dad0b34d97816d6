/*
 * Pairs a layer with a tool name as a bindable item carrying enabled and checked flags. Turning
 * IsEnabled off forces IsChecked to false, and each assignment to IsChecked notifies
 * IsCheckedChanged subscribers.
 */
using System;
using System.Reflection;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.PatternEditing.Search
{
    [Obfuscation(Exclude = true)]
    public class ProcessToolItem : ObservableObject
    {
        private readonly Layer _layer;
        private readonly string _toolName;

        private bool _isEnabled;
        private bool _isChecked;

        public ProcessToolItem(Layer layer, string toolName)
        {
            // Both arguments are required, and a tool name that is empty or only whitespace is
            // rejected the same way as a null one.
            if (layer == null)
                throw new ArgumentNullException("layer");
            if (String.IsNullOrWhiteSpace(toolName))
                throw new ArgumentNullException("toolName");

            _layer = layer;
            _toolName = toolName;
        }

        public Layer Layer
        {
            get { return _layer; }
        }

        public string ToolName
        {
            get { return _toolName; }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                Set(() => IsEnabled, ref _isEnabled, value);
                // This path bypasses the IsChecked setter, so no IsCheckedChanged event fires when
                // disabling the item unchecks it.
                if (!value)
                    Set(() => IsChecked, ref _isChecked, false);
            }
        }

        public bool IsChecked
        {
            set
            {
                Set(() => IsChecked, ref _isChecked, value);
                var handler = IsCheckedChanged;
                if (handler != null)
                    handler(this, new EventArgs());
            }
            get { return _isChecked; }
        }

        public event EventHandler IsCheckedChanged;
    }
}
