/*
 * Carries the inputs of one load, meaning the file name, material data and cancellation source
 * fixed at construction. It also has settable slots that the loading code fills as work proceeds,
 * such as the task, the loaded project, auto-save data and completion handlers.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.Presentation.Core.AutoSave;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Core.FileSystem
{
    public class LoadingSource
    {
        /// <summary>
        /// Leaves FileName null; used when the sources are given some other way, as in
        /// ImportingSource.
        /// </summary>
        public LoadingSource(RootGroupAndDefaultTemplatesData materialData, System.Threading.CancellationTokenSource cancellationTokenSource)
        {
            MaterialData = materialData;
            CancellationTokenSource = cancellationTokenSource;
        }

        public LoadingSource(string fileName, RootGroupAndDefaultTemplatesData materialData, System.Threading.CancellationTokenSource cancellationTokenSource)
        {
            FileName = fileName;
            MaterialData = materialData;
            CancellationTokenSource = cancellationTokenSource;
        }

        public string FileName { get; }

        /// <summary>
        /// Defaults to true until a caller clears it.
        /// </summary>
        public bool PreserveFileName { get; set; } = true;

        public RootGroupAndDefaultTemplatesData MaterialData { get; }

        public string DocumentName { get; set; } = null;

        public Task Task { get; set; } = null;

        public System.Threading.CancellationTokenSource CancellationTokenSource { get; }

        /// <summary>
        /// Null until a load fills it; ImportingSource.Import skips it while it is null.
        /// </summary>
        public PresentationProject Project { get; set; } = null;

        public AutoSaveProjectData AutoSaveProjectData { get; set; } = null;

        /// <summary>
        /// Null by default rather than an empty collection, so readers must check for null.
        /// </summary>
        public ICollection<FileLoadedHandler> ProjectEditorCompletedHandlers { get; set; } = null;
    }
}
