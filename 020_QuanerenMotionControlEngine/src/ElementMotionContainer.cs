using System.Collections.Generic;
using System.Diagnostics;
using Quaneren.MotionControl.Engine.Elements;

namespace Quaneren.MotionControl.Engine
{
    /// <summary>
    /// This is a simple class that puts a <see cref="Element"/> with a collection of
    /// <see cref="VelocityProfile"/>s. Historically, I made <see cref="Element"/> contain
    /// all profiles, however, <see cref="Element"/> became kind of bloated. Hence this class.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class ElementMotionContainer
    {
        /// <summary>
        /// The dictionary is stored as given, not copied, so changes made by the caller show up
        /// here.
        /// </summary>
        public ElementMotionContainer(Element element, Dictionary<ConsumerType, VelocityProfileContainer> elementProfiles)
        {
            Element = element;
            Profiles = elementProfiles;
        }

        public Element Element { get; }
        public Dictionary<ConsumerType, VelocityProfileContainer> Profiles { get; }
    }
}
