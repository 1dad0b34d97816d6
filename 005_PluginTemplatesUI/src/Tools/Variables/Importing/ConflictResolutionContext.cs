/*
 * Steps through a list of new/old object pairs one at a time for a conflict dialog. It exposes the
 * current pair, how many pairs remain after the current one, and a "do for all" flag, all raised
 * as property changes for a bound view. Subclasses supply Replace and MakeNew, which back the two
 * commands, and react to moves through OnCurrentIndexChanged. They advance by decrementing
 * RemainingCount and then incrementing CurrentIndex.
 */
using System.Collections.Generic;
using System.Windows;
using GalaSoft.MvvmLight.CommandWpf;
using Plugin.Templates.UI.Properties;
using Quaneren.Core;

namespace Plugin.Templates.UI.Tools.Variables.Importing
{
    public abstract class ConflictResolutionContext<TNew, TOld>: ObservableObject
    {
        private readonly List<KeyValuePair<TNew, TOld>> _conflicts;
        private int _remainingCount;
        private int _currentIndex;
        private bool _doForAll;

        protected ConflictResolutionContext(List<KeyValuePair<TNew, TOld>> conflicts)
        {
            _conflicts = conflicts;
            // Counts the pairs after the current one, so three conflicts start it at 2. An empty
            // list gives -1, which the setter rejects, leaving the field at 0.
            RemainingCount = _conflicts.Count - 1;
        }

        protected List<KeyValuePair<TNew, TOld>> Conflicts => _conflicts;

        public bool DoForAll
        {
            get => _doForAll;
            set
            {
                _doForAll = value;
                RaisePropertyChanged(()=> NoRemainingConflicts);
            }
        }

        /// <summary>
        /// True once the current pair is the last one or one action is to be applied to every
        /// remaining pair, which lets the view finish.
        /// </summary>
        public bool NoRemainingConflicts => RemainingCount == 0 || DoForAll;

        protected int RemainingCount
        {
            get => _remainingCount;
            set
            {
                // Negative values are dropped, so decrementing on the last pair keeps the count at
                // 0.
                if (value < 0)
                {
                    return;
                }
                _remainingCount = value;

                RaisePropertyChanged(() => DoForNextText);
                RaisePropertyChanged(() => DoForNextVisibility);
                RaisePropertyChanged(() => NoRemainingConflicts);
            }
        }

        protected int CurrentIndex
        {
            get => _currentIndex;
            set
            {
                // Indexes past the end are ignored, so the last pair stays current after it is
                // resolved. There is no lower bound check.
                if (value > _conflicts.Count - 1)
                {
                    return;
                }
                _currentIndex = value;
                RaisePropertyChanged(() => CurrentNewObject);
                RaisePropertyChanged(() => CurrentOldObject);
                OnCurrentIndexChanged();
            }
        }

        public RelayCommand ReplaceCommand => _replaceCommand ?? (_replaceCommand = new RelayCommand(Replace));
        public RelayCommand MakeNewCommand => _makeNewCommand ?? (_makeNewCommand = new RelayCommand(MakeNew));

        /// <summary>
        /// Requires at least one conflict, since index 0 is read even before any move.
        /// </summary>
        public TNew CurrentNewObject => _conflicts[CurrentIndex].Key;

        public TOld CurrentOldObject => _conflicts[CurrentIndex].Value;

        public string DoForNextText => string.Format(Resources.DoForNextConflicts, RemainingCount);

        /// <summary>
        /// Collapsed or hidden once the current pair is the last, because nothing follows for "do
        /// for next" to apply to.
        /// </summary>
        public Visibility DoForNextVisibility => GetVisibility(RemainingCount >= 1);

        protected abstract void Replace();
        protected abstract void MakeNew();
        protected abstract void OnCurrentIndexChanged();

        private RelayCommand _replaceCommand;
        private RelayCommand _makeNewCommand;
    }
}
