/*
 * Names a library path to open and whether it is opened as temporary; the parameterless base
 * constructor is used, so no client or rights are passed.
 */
using Quaneren.Core.Nesting.MaterialLibrary;
// ReSharper disable PossibleUnintendedReferenceComparison

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class OpenLibraryAction : MaterialLibraryAction
    {
        #region Constructor

        public OpenLibraryAction(string path, bool isTemporary)
        {
            Path = path;
            IsTemporary = isTemporary;
        }

        #endregion

        #region Properties

        public string Path { get; }

        public bool IsTemporary { get; }
        #endregion
    }
}
