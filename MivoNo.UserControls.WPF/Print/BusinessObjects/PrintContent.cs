using System;
using System.Printing;
using System.Windows.Media;

namespace MivoNo.UserControls.WPF.Print.BusinessObjects
{
    /// <summary>
    /// One page to be printed: the visual laid out on the paper, the page's orientation and, for a
    /// FlowDocument page, the name of the document it came from.
    /// </summary>
    class PrintContent
    {
        private string parentFlowDocument = String.Empty;

        internal Visual PrintVisual { get; set; }

        internal PageOrientation PrintOrientation { get; set; }

        /// <summary>
        /// Defaults to an empty string, like PreviewContent.ParentFlowDocument.
        /// </summary>
        public String ParentFlowDocument
        {
            get { return parentFlowDocument; }
            set { parentFlowDocument = value; }
        }
    }
}
