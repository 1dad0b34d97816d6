using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Quaneren.UI.Wpf
{
    /// <summary>
    /// Keeps the keywords of the UISet's buttons and shows only those that match a search: an
    /// element matches when one of its keywords starts with every word searched for.
    /// </summary>
    public class SearchHelper
    {
        private readonly Dictionary<UIElement, List<string>> _keywords = new Dictionary<UIElement, List<string>>();

        /// <summary>Adds the words of text (split at spaces and punctuation, lower case) to keys.</summary>
        public static void GetKeywords(List<string> keys, string text)
        {
            foreach (string word in Words(text))
            {
                if (!keys.Contains(word))
                    keys.Add(word);
            }
        }

        private static IEnumerable<string> Words(string text)
        {
            return text.Split(new[] { ' ', ',', ';', '.', '(', ')', '-', '_', '/', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(w => w.ToLowerInvariant());
        }

        private readonly Dictionary<UIElement, List<UIElement>> _containers = new Dictionary<UIElement, List<UIElement>>();

        /// <summary>The elements keywords were given to and those registered under containers.</summary>
        public IEnumerable<UIElement> SearchableElements
        {
            get { return _keywords.Keys.Union(_containers.Values.SelectMany(c => c)); }
        }

        /// <summary>Registers a container (a side panel expander) and its elements: it shows while any of them does.</summary>
        public void AddContainer(UIElement container, IEnumerable<UIElement> elements)
        {
            _containers[container] = elements.ToList();
        }

        public void Clear()
        {
            _keywords.Clear();
            _containers.Clear();
        }

        public void AssignKeywords(UIElement element, List<string> keys)
        {
            _keywords[element] = new List<string>(keys);
        }

        public void SetVisibleToSearch(string text)
        {
            string[] words = Words(text).ToArray();
            foreach (var pair in _keywords)
            {
                bool match = words.All(w => pair.Value.Any(k => k.StartsWith(w, StringComparison.Ordinal)));
                pair.Key.Visibility = match ? Visibility.Visible : Visibility.Collapsed;
            }
            foreach (var pair in _containers)
                pair.Key.Visibility = pair.Value.Any(e => e.Visibility == Visibility.Visible) ? Visibility.Visible : Visibility.Collapsed;
        }

        public void ClearSearch()
        {
            foreach (UIElement element in _keywords.Keys.Union(_containers.Keys))
                element.Visibility = Visibility.Visible;
        }
    }
}
