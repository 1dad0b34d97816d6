using Quaneren.Core;

namespace Quaneren.Presentation.Core.GroupDescriptions
{
    /// <summary>
    /// An object containing group name, resolve function and contains logic for determining the visual resource to serve
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ImageResolvePropertyGroup : ObservableObject
        , IContextWithBindImage
    {
        /// <summary>
        /// The name is kept as given so groups compare by it; it is turned into an image name only
        /// when ImageName is read.
        /// </summary>
        private readonly string _groupName;
        /// <summary>
        /// Invoked on every read of ImageName, so the image follows whatever the function returns
        /// at that moment; a null function fails there, not in the constructor.
        /// </summary>
        private readonly System.Func<string, string> _resolveFunction;

        /// <summary>
        /// Constructor for ImageResolvePropertyGroup
        /// </summary>
        /// <param name="groupName">The original group name string</param>
        /// <param name="resolveFunction">The resolve function</param>
        public ImageResolvePropertyGroup(string groupName, System.Func<string, string> resolveFunction)
        {
            _groupName = groupName;
            _resolveFunction = resolveFunction;
        }

        /// <summary>
        /// The original group name
        /// </summary>
        public string GroupName { get { return _groupName; } }

        /// <summary>
        /// The resolution function
        /// </summary>
        public System.Func<string, string> ResolveFunction { get { return _resolveFunction; } }

        /// <summary>
        /// The resolved filename of the image for group name
        /// </summary>
        public string ImageName { get { return ResolveFunction.Invoke(GroupName); } }

        /// <summary>
        /// Image width
        /// </summary>
        public int ImageWidth { get { return 16; } }

        /// <summary>
        /// Image height
        /// </summary>
        public int ImageHeight { get { return 16; } }
    }
}
