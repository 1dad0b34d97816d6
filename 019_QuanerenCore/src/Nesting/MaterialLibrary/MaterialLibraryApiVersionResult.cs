/*
 * Holds our version and the other side's version, and decides once, at construction, which of them
 * is higher. The versions are compared as integers when both parse. Otherwise, and for the
 * IncompatibleClient result, our version counts as higher.
 */
namespace Quaneren.Core.Nesting.MaterialLibrary
{
    public class MaterialLibraryApiVersionResult
    {
        /// <summary>
        /// Backs IncompatibleClient: Version2 is empty and our version is marked higher.
        /// </summary>
        private MaterialLibraryApiVersionResult()
        {
            Version1 = MaterialLibraryApi.Version;
            Version2 = string.Empty;
            IsVersion1Higher = true;
            IsVersion2Higher = false;
        }

        public MaterialLibraryApiVersionResult(string version1, string version2)
        {
            Version1 = version1;
            Version2 = version2;
            // For example, "2" against "3" sets IsVersion2Higher, and "2" against "2" leaves both
            // flags false. "2" against "abc" falls to the else branch.
            if (int.TryParse(Version1, out var v1Value) &&
                int.TryParse(Version2, out var v2Value))
            {
                IsVersion1Higher = v1Value > v2Value;
                IsVersion2Higher = v2Value > v1Value;
            }
            else
            {
                IsVersion1Higher = true;
                IsVersion2Higher = false;
            }
        }


        public string Version1 { get; }

        public string Version2 { get; }

        public bool IsVersion1Higher { get; }

        public bool IsVersion2Higher { get; }


        /// <summary>
        /// Builds a new instance on every access.
        /// </summary>
        public static MaterialLibraryApiVersionResult IncompatibleClient => new MaterialLibraryApiVersionResult();
    }
}
