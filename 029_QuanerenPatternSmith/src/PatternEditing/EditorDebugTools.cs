/*
 * Backs the pattern editor's debug panel. It holds a persistent-ID search text that can be pasted
 * from the clipboard, cleared, or used to select matching entities in the editor. It also offers
 * commands to force a garbage collection and to run an empty sandbox action. Each command is
 * created on first access and cached in its field. SelectEntity reads the shared _persistentId
 * field and reaches the editor's entity visuals, selection and window through the injected
 * EditorWindowContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Presentation.Core.Clipboard;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.PatternEditing;
using Quaneren.Presentation.Pattern;
using Quaneren.Presentation.Pattern.Actions;
using Entity = Quaneren.Core.Entities.Entity;
using GalaSoft.MvvmLight.CommandWpf;
using UniformMessageBox = Quaneren.Presentation.Core.UniformMessageBox;

namespace Quaneren.PatternSmith.PatternEditing
{
    public class EditorDebugTools : ObservableObject
    {
        public EditorDebugTools(EditorWindowContext context)
        {
            this._context = context ?? throw new ArgumentNullException("context");
        }

        public PatternEditor PatternEditor
        {
            get { return this._context.PatternEditor; }
        }

        #region SharpDX Debug

        /// <summary>
        /// Built once per instance when the object is constructed, pointing at the application's
        /// object-tracking report file.
        /// </summary>
        public SharpDxDebugTools SharpDxDebugTools { get; } = new SharpDxDebugTools(ApplicationContainer.ObjectTrackingReportFile);

        #endregion

        #region Persistent Id

        private readonly EditorWindowContext _context;
        private string _persistentId;
        private RelayCommand _pasteFromClipboardCommand;
        private RelayCommand _clearCriteriaCommand;
        private RelayCommand _selectEntityCommand;
        private RelayCommand _runGarbageCollectionCommand;
        private RelayCommand _sandboxCommand;

        public string PersistentId
        {
            get { return this._persistentId; }
            set { Set(() => this.PersistentId, ref this._persistentId, value); }
        }

        /// <summary>
        /// When the clipboard holds no text, PersistentId keeps its previous value.
        /// </summary>
        private void PasteFromClipboard()
        {
            string result;
            if (!ClipboardEx.TryGetText(out result))
                return;

            this.PersistentId = result;
        }

        /// <summary>
        /// Built on first get and reused afterwards, so bindings always see the same command
        /// instance.
        /// </summary>
        public RelayCommand PasteFromClipboardCommand => this._pasteFromClipboardCommand ??
                                                         (this._pasteFromClipboardCommand =
                                                          new RelayCommand(this.PasteFromClipboard));

        private void ClearCriteria()
        {
            this.PersistentId = "";
        }

        public RelayCommand ClearCriteriaCommand => this._clearCriteriaCommand ??
                                                    (this._clearCriteriaCommand =
                                                     new RelayCommand(this.ClearCriteria));

        /// <summary>
        /// Chooses its matching mode by line count. One line does a case-insensitive substring
        /// match, takes the first entity found, and stops with a message if none matches or it is
        /// already selected. Several lines each need an exact case-insensitive match.
        /// </summary>
        private void SelectEntity()
        {
            if (string.IsNullOrWhiteSpace(this._persistentId))
                return;

            // Trim also strips the '\r' of Windows line endings, so "ABC\r\nDEF" becomes ["abc",
            // "def"].
            var idList = this._persistentId.Split('\n').Select(p => p.Trim().ToLower()).ToList();
            var matchedList = new List<Entity>();

            if (idList.Count == 1)
            {
                var entity =
                    this._context.PatternEditor.EntityVisuals.Keys.FirstOrDefault(i =>
                        i.PersistentId.ToString().ToLower().Contains(this._persistentId.ToLower()));

                if (entity == null)
                {
                    UniformMessageBox.ShowWarning(this._context.EditorWindow,
                        "Entity with persistent ID: " + this._persistentId + ", does not exist in the pattern.");
                    return;
                }

                if (this._context.PatternEditor.EntityVisuals.SelectedInteractive.Contains(entity))
                {
                    UniformMessageBox.ShowInformation(this._context.EditorWindow,
                        this._persistentId + " entity already selected.");
                    return;
                }

                matchedList.Add(entity);
            }
            else
            {
                // IDs with no matching entity are skipped silently, and a repeated ID adds the
                // same entity again, so the count shown below can include duplicates or be zero.
                foreach (var id in idList)
                {
                    var entity = this._context.PatternEditor.EntityVisuals.Keys.FirstOrDefault(i =>
                        i.PersistentId.ToString().ToLower().Equals(id));
                    if (entity != null)
                        matchedList.Add(entity);
                }
            }

            // The same list serves as both the selection and the report payload, so the editor
            // records exactly what was matched.
            this._context.PatternEditor.SelectEntities(matchedList,
                new SelectEntitiesReport(matchedList));

            UniformMessageBox.ShowInformation(this._context.EditorWindow,
                $"Selected {matchedList.Count} entities.");
        }

        public RelayCommand SelectEntityCommand => this._selectEntityCommand ??
                                                   (this._selectEntityCommand =
                                                    new RelayCommand(this.SelectEntity));

        /// <summary>
        /// WaitForPendingFinalizers lets finalizers queued by the collection finish before the
        /// command returns.
        /// </summary>
        private static void RunGarbageCollection()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        public RelayCommand RunGarbageCollectionCommand => this._runGarbageCollectionCommand ??
                                                           (this._runGarbageCollectionCommand =
                                                            new RelayCommand(RunGarbageCollection));

        #endregion

        public RelayCommand SandboxCommand => this._sandboxCommand ?? (this._sandboxCommand = new RelayCommand(this.Sandbox));

        private void Sandbox()
        {
        }
    }
}
