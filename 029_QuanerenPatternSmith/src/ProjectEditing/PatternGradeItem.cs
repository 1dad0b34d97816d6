/*
 * Wraps one nesting grade as a checkable list entry. It holds a shared command that takes the item
 * itself as its argument. Setting IsChecked raises a change notification through Set.
 */
using System;
using Quaneren.Core;
using Quaneren.Core.Nesting.Grades;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.PatternSmith.ProjectEditing
{
  public class PatternGradeItem : ObservableObject
  {
    private bool _isChecked;

    public PatternGradeItem(Grade grade, RelayCommand<PatternGradeItem> setCommand)
    {
      Grade = grade ?? throw new ArgumentNullException(nameof(grade));
      SetCommand = setCommand ?? throw new ArgumentNullException(nameof(setCommand));
    }

    public Grade Grade { get; }

    public RelayCommand<PatternGradeItem> SetCommand { get; }

    public bool IsChecked
    {
      get { return _isChecked; }
      set { Set(() => IsChecked, ref _isChecked, value); }
    }
  }
}
