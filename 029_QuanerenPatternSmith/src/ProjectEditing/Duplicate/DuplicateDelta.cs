/*
 * Base view model for copying an item offset by a horizontal and a vertical distance. Subclasses
 * hold DeltaX and DeltaY and perform the copy, and the class exposes that copy as one lazily built
 * command.
 */
using System;
using System.Linq.Expressions;
using Quaneren.Core;
using Quaneren.Presentation.Core.Data;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.PatternSmith.ProjectEditing.Duplicate
{
    public abstract class DuplicateDelta : ObservableObject
    {
        #region Construction and initialization

        protected DuplicateDelta(ProjectDocument document)
        {
            Document = document ?? throw new NullReferenceException("A required dependency was null.");
        }

        #endregion

        #region Properties
        public IPresentationSettingsSource SettingsSource
        {
            // This reads the static AppSettings.Default on every get rather than keeping a
            // reference per object.
            get { return AppSettings.Default; }
        }

        public abstract double DeltaX { get; set; }
        public abstract double DeltaY { get; set; }
        #endregion

        protected ProjectDocument Document { get; }
        private RelayCommand _copyCommand;

        public RelayCommand CopyCommand
        {
            // The command is created once on first read, so all bindings share it and ask CanCopy
            // whether it is enabled.
            get { return _copyCommand ?? (_copyCommand = new RelayCommand(DoCopy, CanCopy)); }
        }

        protected abstract void DoCopy();
        protected abstract bool CanCopy();
    }
}
