/*
 * Base view model for mirroring in a project document. One command passes its MirrorDirection
 * parameter to both the enable check and the action, and subclasses implement both.
 */
using System;
using Quaneren.Core;
using Quaneren.Presentation.Core.Editors;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.PatternSmith.ProjectEditing.Duplicate
{
    public abstract class Mirror : ObservableObject
    {
        protected Mirror(ProjectDocument document)
        {
            Document = document ?? throw new NullReferenceException("A required dependency was null.");
        }

        protected ProjectDocument Document { get; }

        private RelayCommand<MirrorDirection> _mirrorCommand;
        public RelayCommand<MirrorDirection> MirrorCommand
        {
            // The command is built once on first read, so every binding shares a single command
            // instance.
            get { return _mirrorCommand ?? (_mirrorCommand = new RelayCommand<MirrorDirection>(DoMirror, CanMirror)); }
        }

        protected abstract void DoMirror(MirrorDirection direction);
        protected abstract bool CanMirror(MirrorDirection direction);
    }
}
