/*
 * Wraps a required image cache object so it can be exposed to a view for binding.
 */
using System.Reflection;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.ThemeEditor.Icons
{
    [Obfuscation(Exclude = true)]
    public class IconSizeItem : ObservableObject
    {
        public IconSizeItem(MarkupExtensions.BindImageCache cache)
        {
            // Rejecting null here means Cache is never null afterwards.
            if (cache is null)
            {
                throw new System.ArgumentNullException("cache");
            }
            _cache = cache;
        }

        public MarkupExtensions.BindImageCache Cache
        {
            get { return _cache; }
        }

        private readonly MarkupExtensions.BindImageCache _cache;
    }
}
