/*
 * Holds a theme resource key for the nest editor's scroll line stroke. The key is created once and
 * then reused.
 */
using System.Windows;

namespace Quaneren.Presentation.Nesting.Themes
{
    public static class AssetResourceKeys
    {
        /// <summary>
        /// The ComponentResourceKey uses this type and an identifier, so a theme dictionary can
        /// define the resource under this key.
        /// </summary>
        public static ResourceKey NestEditorScrollLineStroke => (_nestEditorScrollLineStroke ?? (_nestEditorScrollLineStroke = new ComponentResourceKey(typeof(AssetResourceKeys), "NestEditorScrollLineStroke")));
        
        private static ComponentResourceKey _nestEditorScrollLineStroke;
    }
}
