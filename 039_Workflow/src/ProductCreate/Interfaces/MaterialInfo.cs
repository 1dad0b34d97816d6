/*
 * Describes a material slot by zero-based Index and name, optionally tied to a pattern file path
 * and pattern name.
 */
namespace Workflow.ProductCreate.Interfaces
{
    public class MaterialInfo
    {
        public MaterialInfo(int index, string materialName)
        {
            Index = index;
            MaterialName = materialName;
        }

        /// <summary>
        /// Copies index and material name from an existing entry and adds path and pattern name;
        /// the first constructor leaves both null.
        /// </summary>
        public MaterialInfo(MaterialInfo fromFilePattern, string path, string patternName)
        {
            Index = fromFilePattern.Index;
            MaterialName = fromFilePattern.MaterialName;
            Path = path;
            PatternName = patternName;
        }

        public int Index { get; set; }
        public string MaterialName { get; set; }
        public string Path { get; set; }
        public string PatternName { get; set; }
        /// <summary>
        /// One-based for display: Index 0 shows as 1.
        /// </summary>
        public int DisplayIndex => Index + 1;
    }
}
