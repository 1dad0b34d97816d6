using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Quaneren.PatternSmith.Printing
{
    /// <summary>
    /// Hands on only the pages of a user page range (1-based, inclusive, as the print dialog gives
    /// it) from another paginator, so only those pages go to the printer.
    /// </summary>
    public class PageRangeDocumentPaginator : DocumentPaginator
    {
        private readonly DocumentPaginator _paginator;
        private readonly int _startIndex;
        private readonly int _endIndex;

        public PageRangeDocumentPaginator(DocumentPaginator paginator, PageRange pageRange)
        {
            _paginator = paginator ?? throw new ArgumentNullException(nameof(paginator));
            _startIndex = Math.Max(pageRange.PageFrom - 1, 0);
            var pageTo = pageRange.PageTo < pageRange.PageFrom ? pageRange.PageFrom : pageRange.PageTo;
            _endIndex = Math.Min(pageTo - 1, _paginator.PageCount - 1);
        }

        public override DocumentPage GetPage(int pageNumber)
        {
            return _paginator.GetPage(pageNumber + _startIndex);
        }

        public override bool IsPageCountValid => true;

        public override int PageCount => Math.Max(_endIndex - _startIndex + 1, 0);

        public override Size PageSize
        {
            get => _paginator.PageSize;
            set => _paginator.PageSize = value;
        }

        public override IDocumentPaginatorSource Source => _paginator.Source;
    }
}
