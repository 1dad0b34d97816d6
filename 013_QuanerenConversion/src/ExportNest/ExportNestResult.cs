/*
 * Holds a user's nest export choices: the nest selection, gap, file-splitting and file-naming
 * options, and the nests chosen for export. All values are set in the constructor and are
 * read-only afterward.
 */
using System.Collections.Generic;
using Quaneren.Core.Nesting;

namespace Quaneren.Conversion.ExportNest
{
    public class ExportNestResult
    {
        public ExportNestResult(NestSelection selection, double nestGap, bool saveToSeparateFiles, bool addMaterialNameToFileName, IReadOnlyList<Nest> nests)
        {
            NestSelection = selection;
            NestGap = nestGap;
            SaveToSeparateFiles = saveToSeparateFiles;
            AddMaterialNameToFileName = addMaterialNameToFileName;
            SelectedNests = nests;
        }

        public NestSelection NestSelection { get; }
        public double NestGap { get; }
        public bool SaveToSeparateFiles { get; }
        public bool AddMaterialNameToFileName { get; }

        /// <summary>
        /// Stores the list reference passed to the constructor.
        /// </summary>
        public IReadOnlyList<Nest> SelectedNests { get; }
    }
}
