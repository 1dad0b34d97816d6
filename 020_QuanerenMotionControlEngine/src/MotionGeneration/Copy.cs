using Quaneren.MotionControl.Engine.Elements;

namespace Quaneren.MotionControl.Engine.MotionGeneration
{
    /// <summary>
    /// A group of Elements that are instances of the same type of element.
    /// </summary>
    public class Copy
    {
        /// <summary>
        /// The array is stored as given and is not copied.
        /// </summary>
        public Copy(Element[] elements)
        {
            Elements = elements;
        }

        public Element[] Elements { get; }
    }
}
