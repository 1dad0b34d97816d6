/*
 * Acts as the view model for a modal nesting-issues window. The constructor fixes two read-only
 * flags saying whether copies fall out of bounds or overlap. Show binds the window to this object
 * through DataContext and blocks until the window closes.
 */
using System;
using Quaneren.Core;

namespace Quaneren.PatternSmith.Plotting
{
    /// <summary>
    /// Shows a dialog listing the nesting issues: overlapping copies and copies out of bounds.
    /// </summary>
    public class NestingIssuesDialog : ObservableObject
    {
        private readonly bool _copiesOutOfBounds;

        private readonly bool _copiesOverlapping;

        public NestingIssuesDialog(bool copiesOutOfBounds, bool copiesOverlapping)
        {
            _copiesOutOfBounds = copiesOutOfBounds;
            _copiesOverlapping = copiesOverlapping;
        }

        public bool CopiesOutOfBounds
        {
            get
            {
                return _copiesOutOfBounds;
            }
        }

        public bool CopiesOverlapping
        {
            get
            {
                return _copiesOverlapping;
            }
        }

        /// <summary>
        /// Unlike the two flags, this property can be set, so the bound window can change it while
        /// it is open.
        /// </summary>
        public bool DoNotShowAgain
        {
            get;
            set;
        }

        /// <summary>
        /// Shows the dialog
        /// </summary>
        public bool Show(System.Windows.Window owner)
        {
            NestingIssuesWindow window = new NestingIssuesWindow() { DataContext = this, Owner = owner };

            Nullable<Boolean> dialogResult = window.ShowDialog();

            // A null dialog result is treated the same as false, so Show returns true only when
            // the window reports true.
            if (dialogResult == null)
            {
                return false;
            }

            return dialogResult.Value;
        }


    }
}
