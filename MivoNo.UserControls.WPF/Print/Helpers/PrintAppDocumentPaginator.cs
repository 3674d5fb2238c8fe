using System.Windows;
using System.Windows.Documents;

namespace MivoNo.UserControls.WPF.Print.Helpers
{
    /// <summary>
    /// Wraps a document's paginator so its pages are laid out in the printable area of the paper,
    /// while the paginator reports the paper's size (the printable size when the document sets none).
    /// </summary>
    class PrintAppDocumentPaginator : DocumentPaginator
    {
        private DocumentPaginator paginator;
        private Size pageSize;

        internal PrintAppDocumentPaginator(DocumentPaginator paginator, Size pageSize, Size printableSize)
        {
            this.paginator = paginator;
            this.pageSize = double.IsNaN(pageSize.Width) || double.IsNaN(pageSize.Height) ? printableSize : pageSize;
            paginator.PageSize = printableSize;
        }

        public override DocumentPage GetPage(int pageNumber)
        {
            return paginator.GetPage(pageNumber);
        }

        public override void ComputePageCount()
        {
            paginator.ComputePageCount();
        }

        public override bool IsPageCountValid
        {
            get { return paginator.IsPageCountValid; }
        }

        public override int PageCount
        {
            get { return paginator.PageCount; }
        }

        public override Size PageSize
        {
            get { return pageSize; }
            set { pageSize = value; }
        }

        public override IDocumentPaginatorSource Source
        {
            get { return paginator.Source; }
        }
    }
}
