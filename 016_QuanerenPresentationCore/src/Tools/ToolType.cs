using System;
using System.Linq;

namespace Quaneren.Presentation.Core.Tools
{
    /// <summary>
    /// An individual tool, such as the Pen, the Line, the Gap, etc.
    /// </summary>
    public class ToolType
    {
        private readonly Type[] _types;

        public ToolType(Type type)
        {
            // A single-type tool contains only its own type, and that type is also the current
            // one.
            _types = new[] { type };
            CurrentType = type;
        }

        public ToolType(Type[] types, Type currentType)
        {
            _types = types;
            // The current type is not checked against the types array.
            CurrentType = currentType;
        }

        public Type CurrentType { get; set; }

        public bool Contains(Type type)
        {
            return _types.Contains(type);
        }
    }
}
