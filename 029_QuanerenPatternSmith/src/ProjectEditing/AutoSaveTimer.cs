using System;
using System.Windows.Threading;
using Unity;
using Quaneren.PatternSmith.Composition;
using Quaneren.Presentation.Core.AutoSave;
using Quaneren.Presentation.Core.Documents;

namespace Quaneren.PatternSmith.ProjectEditing
{
    /// <summary>
    /// Saves a copy of the document's project into the autosave folder every AutoSaveInterval
    /// minutes while autosave is on and the project has unsaved changes, then purges the autosave
    /// files older than the settings keep.
    /// </summary>
    public sealed class AutoSaveTimer : IDisposable
    {
        private readonly ProjectDocument _document;
        private readonly DispatcherTimer _timer;

        public AutoSaveTimer(ProjectDocument document)
        {
            _document = document ?? throw new ArgumentNullException(nameof(document));

            _timer = new DispatcherTimer(DispatcherPriority.Background) { Interval = GetInterval() };
            _timer.Tick += Timer_Tick;
            _timer.Start();

            AppSettings.Default.AutoSaveIntervalChanged += AppSettings_AutoSaveIntervalChanged;
        }

        private static TimeSpan GetInterval()
        {
            // An interval under a minute is taken as one minute.
            return TimeSpan.FromMinutes(Math.Max(1.0, AppSettings.Default.AutoSaveInterval));
        }

        private void AppSettings_AutoSaveIntervalChanged(object sender, EventArgs e)
        {
            _timer.Interval = GetInterval();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            if (!AppSettings.Default.EnableAutoSave)
                return;

            if (_document.Project.PersistenceState == Core.Project.SavedState.Persisted)
                return;

            // A project held by an external editor or being edited in printed graphics is left
            // alone until it is back in the project editor.
            if (_document.EditingMode != EditingMode.ProjectEditing || !_document.ProjectEditor.IsIdle)
                return;

            var documentManager = ApplicationContainer.Default.Resolve<DocumentManager>();
            if (documentManager.IsLoading || documentManager.IsAutoSaving)
                return;

            if (AutoSave.AutoSaveDocument(_document, documentManager))
                AutoSave.PurgeTimerCallback(null);
        }

        public void Dispose()
        {
            _timer.Stop();
            _timer.Tick -= Timer_Tick;
            AppSettings.Default.AutoSaveIntervalChanged -= AppSettings_AutoSaveIntervalChanged;
        }
    }
}
