using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Quaneren.Core;
using Quaneren.MaterialLibrary.Editor.Grouping;

namespace Quaneren.MaterialLibrary.Editor.Exporting
{
    /// <summary>
    /// The groups chosen for export: the whole library, or the paths (below the root, separated by
    /// '\') of the chosen groups.
    /// </summary>
    public class ExportDialogResult
    {
        public ExportDialogResult(bool isExportingAll, IEnumerable<string> paths)
        {
            IsExportingAll = isExportingAll;
            Paths = paths.ToList().AsReadOnly();
        }

        public bool IsExportingAll { get; }

        public IReadOnlyList<string> Paths { get; }
    }

    /// <summary>
    /// One group offered for export.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class ExportGroupItem : ObservableObject
    {
        private bool _isChecked;

        public ExportGroupItem(string path, bool isChecked)
        {
            Path = path;
            _isChecked = isChecked;
        }

        public string Path { get; }

        public bool IsChecked
        {
            get => _isChecked;
            set => Set(() => IsChecked, ref _isChecked, value);
        }
    }

    /// <summary>
    /// Asks which groups of the library to export; the selected group starts checked.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class ExportDialog : ObservableObject
    {
        private bool _isExportingAll;

        public ExportDialog(MaterialGroupItem rootGroupItem)
        {
            Groups = GetGroups(rootGroupItem, null).ToList().AsReadOnly();
        }

        private static IEnumerable<ExportGroupItem> GetGroups(MaterialGroupItem group, string parentPath)
        {
            foreach (var child in group.Groups)
            {
                var path = parentPath == null ? child.Name : parentPath + "\\" + child.Name;
                yield return new ExportGroupItem(path, child.IsSelected);

                foreach (var item in GetGroups(child, path))
                {
                    yield return item;
                }
            }
        }

        public IReadOnlyList<ExportGroupItem> Groups { get; }

        public bool IsExportingAll
        {
            get => _isExportingAll;
            set => Set(() => IsExportingAll, ref _isExportingAll, value);
        }

        /// <summary>
        /// Null when the dialog is cancelled.
        /// </summary>
        public static ExportDialogResult ShowDialog(MaterialGroupItem rootGroupItem)
        {
            var vm = new ExportDialog(rootGroupItem);
            var dlg = new ExportWindow
            {
                DataContext = vm,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };

            if (dlg.ShowDialog() != true)
            {
                return null;
            }

            // Exporting the whole library sends no paths.
            return new ExportDialogResult(vm.IsExportingAll, vm.IsExportingAll ? Enumerable.Empty<string>() : vm.Groups.Where(g => g.IsChecked).Select(g => g.Path));
        }
    }
}
