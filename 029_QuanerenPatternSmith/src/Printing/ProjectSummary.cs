using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Quaneren.Core;

namespace Quaneren.PatternSmith.Printing
{
    /// <summary>
    /// The data of one project summary page: the project's file name, the page's rows split into
    /// the pattern, material and nest grids, and the page number. The page count is only known
    /// after all summary pages are built, so PrintWindowContext sets it afterwards.
    /// </summary>
    public class ProjectSummary : ObservableObject
    {
        private int _pageCount;

        public ProjectSummary(DocumentParameters parameters, string fileName, IEnumerable<ProjectSummaryItem> items, int pageNumber)
        {
            var itemList = items.ToList();
            FileName = fileName;
            PageNumber = pageNumber;
            DataGridRowLineBrush = parameters.DataGridRowLineBrush;
            DataGridColumnLineBrush = parameters.DataGridColumnLineBrush;
            PatternItems = itemList.Where(i => i.Type == ProjectSummaryItemType.Pattern).ToList().AsReadOnly();
            MaterialItems = itemList.Where(i => i.Type == ProjectSummaryItemType.Material).ToList().AsReadOnly();
            NestItems = itemList.Where(i => i.Type == ProjectSummaryItemType.Nest).ToList().AsReadOnly();
        }

        public string FileName { get; }

        public int PageNumber { get; }

        public int PageCount
        {
            get => _pageCount;
            set => Set(() => PageCount, ref _pageCount, value);
        }

        public Brush DataGridRowLineBrush { get; }

        public Brush DataGridColumnLineBrush { get; }

        public ReadOnlyCollection<ProjectSummaryItem> PatternItems { get; }

        public ReadOnlyCollection<ProjectSummaryItem> MaterialItems { get; }

        public ReadOnlyCollection<ProjectSummaryItem> NestItems { get; }

        // A grid without rows on this page is left out.
        public Visibility PatternItemsVisibility => PatternItems.Any() ? Visibility.Visible : Visibility.Collapsed;

        public Visibility MaterialItemsVisibility => MaterialItems.Any() ? Visibility.Visible : Visibility.Collapsed;

        public Visibility NestItemsVisibility => NestItems.Any() ? Visibility.Visible : Visibility.Collapsed;
    }
}
