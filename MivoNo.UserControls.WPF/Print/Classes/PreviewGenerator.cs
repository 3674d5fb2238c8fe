using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Printing;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using MivoNo.UserControls.WPF.Print.BusinessObjects;

namespace MivoNo.UserControls.WPF.Print.Classes
{
    /// <summary>
    /// Lays the print contents out on the selected paper (through PrintingSupport) and builds, for
    /// every page, a preview to show and the visual to print.
    /// </summary>
    internal class PreviewGenerator
    {
        /// <summary>
        /// The previews whose page orientations are kept during a rebuild, page by page.
        /// </summary>
        internal List<PreviewContent> previewContentCollectionForImageOrientation = new List<PreviewContent>();

        /// <summary>
        /// When true, each page keeps the orientation of the page at its position in
        /// previewContentCollectionForImageOrientation.
        /// </summary>
        internal bool shallRetainPreferredOrientations;

        /// <summary>
        /// Builds the previews and print contents of the items (Uri, ImageSource, FlowDocument or any
        /// Visual). A flow document gives one page per document page; every other item one page.
        /// </summary>
        internal ObservableCollection<PreviewContent> GeneratePrintPreview<T>(List<T> contents, PageOrientation existingOrientation, PageOrientation desiredOrientation, out List<PrintContent> printContentCollection)
        {
            ObservableCollection<PreviewContent> previews = new ObservableCollection<PreviewContent>();
            printContentCollection = new List<PrintContent>();
            PrintingSupport printingSupport = PrintingSupport.Instance;

            foreach (T content in contents)
            {
                PageOrientation existing = existingOrientation;
                PageOrientation desired = desiredOrientation;
                if (shallRetainPreferredOrientations && previews.Count < previewContentCollectionForImageOrientation.Count)
                {
                    existing = desired = previewContentCollectionForImageOrientation[previews.Count].IsLandscape ? PageOrientation.Landscape : PageOrientation.Portrait;
                }

                bool isLandscape;
                DrawingVisual printVisual;
                object item = content;
                if (item is FlowDocument flowDocument)
                {
                    List<DrawingVisual> printVisuals;
                    List<DrawingVisual> displayVisuals = printingSupport.GetDrawingVisual(flowDocument, existing, desired, true, out isLandscape, out printVisuals);
                    for (int page = 0; page < displayVisuals.Count; page++)
                    {
                        AddPage(previews, printContentCollection, displayVisuals[page], printVisuals[page], isLandscape, flowDocument.Name);
                    }
                    continue;
                }

                DrawingVisual displayVisual;
                if (item is Uri uri)
                {
                    displayVisual = printingSupport.GetDrawingVisual(uri, existing, desired, true, out isLandscape, out printVisual);
                }
                else if (item is ImageSource imageSource)
                {
                    displayVisual = printingSupport.GetDrawingVisual(imageSource, existing, desired, true, out isLandscape, out printVisual);
                }
                else
                {
                    displayVisual = printingSupport.GetDrawingVisual((Visual)item, existing, desired, true, out isLandscape, out printVisual);
                }
                AddPage(previews, printContentCollection, displayVisual, printVisual, isLandscape, string.Empty);
            }
            return previews;
        }

        private static void AddPage(ObservableCollection<PreviewContent> previews, List<PrintContent> printContents, DrawingVisual displayVisual, DrawingVisual printVisual, bool isLandscape, string parentFlowDocument)
        {
            PreviewContent preview = new PreviewContent();
            preview.Content = new Image() { Source = new DrawingImage(displayVisual.Drawing), Stretch = Stretch.Uniform };
            preview.IsLandscape = isLandscape;
            preview.ParentFlowDocument = parentFlowDocument;
            previews.Add(preview);

            PrintContent printContent = new PrintContent();
            printContent.PrintVisual = printVisual;
            printContent.PrintOrientation = isLandscape ? PageOrientation.Landscape : PageOrientation.Portrait;
            printContent.ParentFlowDocument = parentFlowDocument;
            printContents.Add(printContent);
        }
    }
}
