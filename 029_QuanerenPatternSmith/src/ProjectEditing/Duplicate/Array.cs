/*
 * Base view model for repeating an item as a grid of copies. Subclasses supply the row and column
 * counts, the size of the original and the duplicate action with its enable check, and the class
 * wraps that action in one bindable command.
 */
using System;
using System.Linq.Expressions;
using Quaneren.Core;
using Quaneren.Presentation.Core.Data;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.PatternSmith.ProjectEditing.Duplicate
{
    public abstract class Array : ObservableObject
    {
        #region Construction and initialization

        protected Array(ProjectDocument document)
        {
            Document = document ?? throw new NullReferenceException("A required dependency was null.");
        }

        #endregion

        #region Properties
        public abstract int Rows { get; set; }
        public abstract int Columns { get; set; }

        public abstract double OriginalWidth { get; }
        public abstract double OriginalHeight { get; }

        /// <summary>
        /// The grid size is the original size times the count. For example, a width of 12.5 with 4
        /// columns gives 50, and 0 columns gives 0.
        /// </summary>
        public double NewWidth
        {
            get { return OriginalWidth * Columns; }
        }

        public double NewHeight
        {
            get { return OriginalHeight * Rows; }
        }
        #endregion

        protected ProjectDocument Document { get; }

        private RelayCommand _duplicateCommand;
        public RelayCommand DuplicateCommand
        {
            // The command is built on first read and then reused, so every binding shares one
            // instance whose enabled state comes from CanDuplicate.
            get { return _duplicateCommand ?? (_duplicateCommand = new RelayCommand(Duplicate, CanDuplicate)); }
        }

        protected abstract void Duplicate();
        protected abstract bool CanDuplicate();

    }
}
