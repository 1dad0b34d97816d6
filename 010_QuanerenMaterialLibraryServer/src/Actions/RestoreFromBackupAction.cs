/*
 * Names the backup file to restore the library from; the parameterless base constructor is used,
 * so no client or rights are passed.
 */
using Quaneren.Core.Nesting.MaterialLibrary;
// ReSharper disable PossibleUnintendedReferenceComparison

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class RestoreFromBackupAction : MaterialLibraryAction
    {
        #region Constructor

        public RestoreFromBackupAction(string fileName)
        {
            FileName = fileName;
        }

        #endregion

        #region Properties
        public string FileName { get; }
        #endregion
    }
}
