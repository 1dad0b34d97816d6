/*
 * Holds an auto-saved project: its entity collection, the pattern id, a background photo and a
 * flag naming which pattern editor produced it.
 */
using System;
using Quaneren.Core.Entities;
using Quaneren.Core.Imaging;

namespace Quaneren.Presentation.Core.AutoSave
{
    public class AutoSaveProjectData
    {
        public EntityCollection AutoSavedEntityCollection { get; set; }
        public bool AutoSavedFromPatternEditorV2 { get; set; }
        public Guid AutoSavedPatternId { get; set; }
        public BackgroundPhoto BackgroundPhoto { get; set; }
    }
}
