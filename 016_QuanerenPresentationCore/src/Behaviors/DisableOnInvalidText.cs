/*
 * Enables or disables groups of elements according to whether every text box in the same group
 * currently has valid text; the attached Key property names the group. Setting Key records the
 * object in static lookups and subscribes text boxes to IsTextValidChanged. Each change recomputes
 * the group's validity and sets IsEnabled on its elements. Each key is tied to the window holding
 * its controls, either at once or on Loaded, so closing that window releases that window's members
 * and drops groups left empty. UnregisterTextboxes detaches a group's text boxes on demand and
 * re-enables its elements.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Presentation.Core.Behaviors
{
    public class DisableOnInvalidText
    {
        /// <summary>
        /// Any object serves as a group key, compared through dictionary equality. Setting the
        /// value to null does nothing, so clearing it does not take an object out of its group.
        /// </summary>
        public static readonly DependencyProperty KeyProperty =
            DependencyProperty.RegisterAttached("Key", typeof(object), typeof(DisableOnInvalidText),
                                                new UIPropertyMetadata(null, OnPropertyKeyChanged));

        /// <summary>
        /// Maps each text box to its key. A text box keeps the first key recorded for it, even if a
        /// later key also adds it to another group's list.
        /// </summary>
        private static readonly Dictionary<ITextValidTextBox, object> TextBoxKeyLookup =
            new Dictionary<ITextValidTextBox, object>();

        /// <summary>
        /// Keys whose controls live in each window. It is read only when that window closes.
        /// </summary>
        private static readonly Dictionary<Window, List<object>> WindowKeyLookup = new Dictionary<Window, List<object>>();

        /// <summary>
        /// Static groups by key, shared across all windows of the application.
        /// </summary>
        private static readonly Dictionary<object, Mapping> KeyMappingLookup = new Dictionary<object, Mapping>();

        private static void TextBox_IsTextValidChanged(object sender, System.EventArgs e)
        {
            if (!(sender is ITextValidTextBox textBox))
            {
                return;
            }

            if (!TextBoxKeyLookup.ContainsKey(textBox))
            {
                return;
            }

            object key = TextBoxKeyLookup[textBox];

            if (!KeyMappingLookup.TryGetValue(key, out Mapping mapping))
            {
                return;
            }

            // An empty text box list makes TrueForAll return true, which enables the elements.
            // Elements are updated only on a validity change, not when they register.
            bool allTextBoxesValid = mapping.TextBoxes.TrueForAll(t => t.IsTextValid);
            foreach (FrameworkElement control in mapping.Elements)
            {
                control.IsEnabled = allTextBoxesValid;
            }
        }

        private static void OnPropertyKeyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                return;
            }

            object key = e.NewValue;

            // Cases are matched in order, so an object that is both an ITextValidTextBox and a
            // FrameworkElement joins only TextBoxes.
            switch (obj)
            {
                case ITextValidTextBox textBox:
                {
                    if (KeyMappingLookup.ContainsKey(key))
                    {
                        KeyMappingLookup[key].TextBoxes.Add(textBox);
                    }
                    else
                    {
                        KeyMappingLookup.Add(key, new Mapping(new List<ITextValidTextBox> { textBox }, new List<FrameworkElement>()));
                    }

                    if (!TextBoxKeyLookup.ContainsKey(textBox))
                    {
                        TextBoxKeyLookup.Add(textBox, key);
                    }

                    textBox.IsTextValidChanged += TextBox_IsTextValidChanged;
                    break;
                }

                case FrameworkElement element:
                {
                    if (KeyMappingLookup.ContainsKey(key))
                    {
                        KeyMappingLookup[key].Elements.Add(element);
                    }
                    else
                    {
                        KeyMappingLookup.Add(key, new Mapping(new List<ITextValidTextBox>(), new List<FrameworkElement> { element }));
                    }

                    break;
                }
            }

            // If the control is not yet in a window, as before it is loaded, the key is tied to
            // its window once the control has loaded.
            var parentWindow = FindAncestor<Window>(obj);
            if (parentWindow == null)
            {
                if (obj is FrameworkElement pending)
                {
                    // Removing the handler before adding it keeps a single Loaded handler when Key
                    // is set several times before loading.
                    pending.Loaded -= Element_Loaded;
                    pending.Loaded += Element_Loaded;
                }

                return;
            }

            AddWindowKey(parentWindow, key);
        }

        /// <summary>
        /// Runs once per element and reads Key again at load time, so the key in effect then is the
        /// one tied to the window.
        /// </summary>
        private static void Element_Loaded(object sender, RoutedEventArgs e)
        {
            var element = (FrameworkElement)sender;
            element.Loaded -= Element_Loaded;

            object key = GetKey(element);
            var parentWindow = Window.GetWindow(element);
            if (key != null && parentWindow != null)
            {
                AddWindowKey(parentWindow, key);
            }
        }

        /// <summary>
        /// A window gets its Closed handler only when it is first listed. Keys already listed for
        /// it are not added twice.
        /// </summary>
        private static void AddWindowKey(Window parentWindow, object key)
        {
            if (WindowKeyLookup.ContainsKey(parentWindow))
            {
                if (!WindowKeyLookup[parentWindow].Contains(key))
                {
                    WindowKeyLookup[parentWindow].Add(key);
                }
            }
            else
            {
                WindowKeyLookup.Add(parentWindow, new List<object> { key });
                parentWindow.Closed += ParentWindow_Closed;
            }
        }

        /// <summary>
        /// Detaches from the window first, then releases, key by key, the members that belong to
        /// that window.
        /// </summary>
        private static void ParentWindow_Closed(object sender, System.EventArgs e)
        {
            if (sender is Window window)
            {
                window.Closed -= ParentWindow_Closed;
            }
            else
            {
                return;
            }

            if (!WindowKeyLookup.TryGetValue(window, out List<object> keys))
            {
                return;
            }

            foreach (object key in keys)
            {
                if (!KeyMappingLookup.TryGetValue(key, out Mapping mapping))
                {
                    return;
                }

                // Only this window's text boxes and elements (and those no longer in any window)
                // are released; another open window with the same key keeps its own, and the
                // mapping goes once nothing is left in it.
                foreach (ITextValidTextBox textBox in mapping.TextBoxes.FindAll(t => IsReleasedWith((DependencyObject)t, window)))
                {
                    // FindAll returns a new list, so removing from mapping.TextBoxes inside this
                    // loop does not disturb the enumeration.
                    textBox.IsTextValidChanged -= TextBox_IsTextValidChanged;
                    TextBoxKeyLookup.Remove(textBox);
                    mapping.TextBoxes.Remove(textBox);
                }

                mapping.Elements.RemoveAll(element => IsReleasedWith(element, window));

                if (mapping.TextBoxes.Count == 0 && mapping.Elements.Count == 0)
                {
                    KeyMappingLookup.Remove(key);
                }
            }

            WindowKeyLookup.Remove(window);
        }

        /// <summary>
        /// A control that is in no window counts as released together with the closing window.
        /// </summary>
        private static bool IsReleasedWith(DependencyObject obj, Window closedWindow)
        {
            Window window = Window.GetWindow(obj);
            return window == null || window == closedWindow;
        }

        /// <summary>
        /// Unsubscribes the group's text boxes and removes them from the text box lookup, then
        /// empties the text box list and re-enables the elements. The elements and the mapping
        /// remain, so a text box that sets the same key again rejoins the group. An unknown key
        /// does nothing.
        /// </summary>
        public static void UnregisterTextboxes(object key)
        {
            if (!KeyMappingLookup.TryGetValue(key, out Mapping mapping))
            {
                return;
            }

            foreach (FrameworkElement element in mapping.Elements)
            {
                element.IsEnabled = true;
            }

            foreach (ITextValidTextBox textBox in mapping.TextBoxes)
            {
                textBox.IsTextValidChanged -= TextBox_IsTextValidChanged;
                TextBoxKeyLookup.Remove(textBox);
            }

            mapping.TextBoxes.Clear();
        }

        /// <summary>
        /// Climbs the logical parent for framework elements and the visual parent otherwise,
        /// returning the first T found, or null when the chain ends. A control that is not yet in a
        /// window gives null, which is why the caller waits for Loaded.
        /// </summary>
        private static T FindAncestor<T>(DependencyObject current)
            where T : DependencyObject
        {
            do
            {
                if (current is T)
                {
                    return (T)current;
                }

                if (current is FrameworkElement element)
                {
                    current = element.Parent;
                    continue;
                }

                current = VisualTreeHelper.GetParent(current);
            }
            while (current != null);

            return null;
        }

        public static object GetKey(DependencyObject obj)
        {
            return obj.GetValue(KeyProperty);
        }

        public static void SetKey(DependencyObject obj, object value)
        {
            obj.SetValue(KeyProperty, value);
        }

        /// <summary>
        /// One group: the text boxes whose combined validity sets IsEnabled on the elements.
        /// </summary>
        private class Mapping
        {
            public Mapping(List<ITextValidTextBox> textBoxes, List<FrameworkElement> elements)
            {
                this.TextBoxes = textBoxes;
                this.Elements = elements;
            }

            public List<ITextValidTextBox> TextBoxes { get; }

            public List<FrameworkElement> Elements { get; }
        }
    }
}
