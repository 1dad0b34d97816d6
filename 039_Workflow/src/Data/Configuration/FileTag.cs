/*
 * Abstract base of every file tag: it holds a read-only enabled flag set once by the constructor,
 * and subclasses supply a display name and WithEnabled, which returns a copy.
 */
using System.Reflection;
namespace Workflow.Data.Configuration
{
    [Obfuscation(Exclude = true)]
    public abstract class FileTag
    {
        private readonly bool _enabled;

        public abstract string Name { get; }

        public abstract FileTag WithEnabled(bool enabled);

        protected FileTag(bool enabled)
        {
            _enabled = enabled;
        }

        public bool Enabled
        {
            get { return _enabled; }
        }
    }
}
