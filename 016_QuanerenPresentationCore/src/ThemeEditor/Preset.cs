/*
 * Abstract base that gives each theme-editor preset a name, fixed at construction and exposed
 * read-only.
 */
using System.Reflection;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.ThemeEditor
{
    [Obfuscation(Exclude = true)]
    public abstract class Preset : ObservableObject
    {
        private readonly string _name;

        protected Preset(string name)
        {
            _name = name;
        }

        public string Name { get { return _name; } }
    }
}
