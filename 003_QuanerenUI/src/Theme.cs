/*
 * Pairs a display name with a WPF ResourceDictionary.
 */
using System.Windows;

namespace Quaneren.UI
{
    public class Theme
    {
        public string Name { get; set; }
  
        public ResourceDictionary ResourceDictionary { get; set; }
    }
}
