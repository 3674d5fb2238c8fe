using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Printing;
using Conversion = MivoNo.UserControls.WPF.Print.Classes.Conversion;
using System.Windows.Controls;
using MivoNo.UserControls.WPF.Print.Helpers;
using MivoNo.UserControls.WPF.Print.BusinessObjects;
using System.Windows.Media.Imaging;
using System.IO;

namespace MivoNo.UserControls.WPF.Print.Classes
{
    /// <summary>
    /// Turns images, visuals and flow documents into page-sized drawings. Content is centred on the
    /// selected paper and shrunk when it is larger than the paper. Paper size and margins are read
    /// from NativePrintSupport.Instance on every call.
    /// </summary>
    class PrintingSupport
    {
        /// <summary>
        /// Gets a reference to the singleton PrintingSupport
        /// </summary>
        internal static PrintingSupport Instance
        {
            // Returns the instance created at type initialisation. The constructor is public, so
            // other instances can still be made.
            get { return printSupport; }
        }

        /// <summary>
        /// Constructor - Opens the singleton PrintingSupport.
        /// </summary>
        public PrintingSupport() { }


        /// <summary>
        /// Paginates at portrait paper size, because Unknown orientation takes the non-landscape
        /// branch of GetPaperCharacteristics. The wrapper receives the document's page size and the
        /// printable area size.
        /// </summary>
        internal DocumentPaginator GetDocumentPaginator(FlowDocument flowDocument)
        {
            double printableAreaWidth = 0, printableAreaHeight = 0, availablePaperWidth = 0, availablePaperHeight = 0, nonprintableMarginTop = 0, nonprintableMarginLeft = 0;

            GetPaperCharacteristics(PageOrientation.Unknown, out printableAreaWidth, out printableAreaHeight, out availablePaperWidth, out availablePaperHeight, out nonprintableMarginTop, out nonprintableMarginLeft);

            NativePrintSupport nativePrintSupport = NativePrintSupport.Instance;

            double originMarginX = nativePrintSupport.PageImageableArea.OriginWidth;
            double originMarginY = nativePrintSupport.PageImageableArea.OriginHeight;

            // FlowDocument implements IDocumentPaginatorSource, so this cast does not give null
            // for a non-null document.
            IDocumentPaginatorSource idpSource = flowDocument;
            DocumentPaginator paginator = idpSource.DocumentPaginator;
            paginator = new PrintAppDocumentPaginator(paginator, new Size(flowDocument.PageWidth, flowDocument.PageHeight), new Size(printableAreaWidth, printableAreaHeight));

            return paginator;
        }
        
        /// <summary>
        /// Given a uri, will give what the ui will look like when converted for printing
        /// </summary>
        /// <param name="uri">uri for bitmap image</param>
        /// <param name="existingOrientation">current page orientaion</param>
        /// <param name="desiredOrientation">required page orientation</param>
        /// <param name="isMeantForPreview">will the visual be used for show in the preview window?</param>
        /// <param name="isLandscape">whether image is landscape</param>
        /// <param name="drawingVisualForPrinting">the modified visual to be used for printing the visual on a paper</param>
        /// <returns>the visual which could be used in the preview window</returns>
        internal DrawingVisual GetDrawingVisual(Uri uri, PageOrientation existingOrientation, PageOrientation desiredOrientation, bool isMeantForPreview, out bool isLandscape, out DrawingVisual drawingVisualForPrinting)
        {
            BitmapImage bmpImage = new BitmapImage();
            bmpImage = Conversion.ConvertToBitmapImage(uri);

            return GetDrawingVisualCommonFunctionality(bmpImage, existingOrientation, desiredOrientation, isMeantForPreview, out isLandscape, out drawingVisualForPrinting);
        }

        /// <summary>
        /// Given an image source, will give what the ui will look like when converted for printing
        /// </summary>
        /// <param name="source">image source</param>
        /// <param name="existingOrientation">current page orientaion</param>
        /// <param name="desiredOrientation">required page orientation</param>
        /// <param name="isMeantForPreview">will the visual be used for show in the preview window?</param>
        /// <param name="isLandscape">whether image is landscape</param>
        /// <param name="drawingVisualForPrinting">the modified visual to be used for printing the visual on a paper</param>
        /// <returns>the visual which could be used in the preview window</returns>
        internal DrawingVisual GetDrawingVisual(ImageSource source, PageOrientation existingOrientation, PageOrientation desiredOrientation, bool isMeantForPreview, out bool isLandscape, out DrawingVisual drawingVisualForPrinting)
        {
            BitmapImage bmpImage = new BitmapImage();
            bmpImage = Conversion.ConvertToBitmapImage(source);

            return GetDrawingVisualCommonFunctionality(bmpImage, existingOrientation, desiredOrientation, isMeantForPreview, out isLandscape, out drawingVisualForPrinting);
        }

        /// <summary>
        /// Given a visual, will give what the ui will look like when converted for printing
        /// </summary>
        /// <param name="visual">visual</param>
        /// <param name="existingOrientation">current page orientaion</param>
        /// <param name="desiredOrientation">required page orientation</param>
        /// <param name="isMeantForPreview">will the visual be used for show in the preview window?</param>
        /// <param name="isLandscape">whether image is landscape</param>
        /// <param name="drawingVisualForPrinting">the modified visual to be used for printing the visual on a paper</param>
        /// <returns>the visual which could be used in the preview window</returns>
        internal DrawingVisual GetDrawingVisual(Visual visual, PageOrientation existingOrientation, PageOrientation desiredOrientation, bool isMeantForPreview, out bool isLandscape, out DrawingVisual drawingVisualForPrinting)
        {
            // Rendered at 96 dpi, so one pixel equals one device-independent unit. Bounds are
            // truncated to whole pixels, so a width of 300.7 becomes 300.
            Rect bounds = VisualTreeHelper.GetDescendantBounds(visual);
            RenderTargetBitmap rtb = new RenderTargetBitmap((int)bounds.Width, (int)bounds.Height, 96d, 96d, PixelFormats.Pbgra32);
            rtb.Render(visual);

            //// Create a memory stream.
            MemoryStream stream = new MemoryStream();

            //// Bitmap encoder is used to generate the bits of an image.
            BitmapEncoder encoder = new BmpBitmapEncoder();

            //// Append the rtb into the encoder frames.
            encoder.Frames.Add(BitmapFrame.Create(rtb));

            //// Encode the bits of the rtb into the memory stream.
            encoder.Save(stream);

            //// Create a memory stream from the memory stream that holds an image, which will be shared by image's Source.
            MemoryStream memoryStreamForSource = new MemoryStream(stream.ToArray());
            BitmapImage bmpImage = new BitmapImage();
            bmpImage.BeginInit();
            // OnLoad decodes the pixels during EndInit, which lets both streams be disposed
            // straight afterwards. Otherwise decoding could still need the stream after it is
            // closed.
            bmpImage.CacheOption = BitmapCacheOption.OnLoad;
            bmpImage.StreamSource = memoryStreamForSource;
            bmpImage.DecodePixelWidth = (int)bounds.Width;
            bmpImage.EndInit();

            //// Dispose it since it's not used anymore.
            stream.Dispose();
            memoryStreamForSource.Dispose();

            //// Now this will return the drawing visual and the one modified for printing purposes.
            return GetDrawingVisualCommonFunctionality(bmpImage, existingOrientation, desiredOrientation, isMeantForPreview, out isLandscape, out drawingVisualForPrinting);
        }

        internal List<DrawingVisual> GetDrawingVisual(FlowDocument flowDocument, PageOrientation existingOrientation, PageOrientation desiredOrientation, bool isMeantForPreview, out bool isLandscape, out List<DrawingVisual> drawingVisualollectionForPrinting)
        {
            DocumentPage page;
            List<DrawingVisual> drawingVisuals = new List<DrawingVisual>();
            drawingVisualollectionForPrinting = new List<DrawingVisual>();
            DrawingVisual drawingVisual;

            //// For Printing
            DocumentPaginator docPaginator = printSupport.GetDocumentPaginator(flowDocument);
            // PageCount is only complete once pagination has finished, so the count is computed
            // before the loop reads it.
            docPaginator.ComputePageCount();

            //// it will be false but needs assignment since it is passed in next call
            isLandscape = false;

            //// docPaginator now holds all the pages; convert each page visual.
            for (int pageNum = 0; pageNum < docPaginator.PageCount; pageNum++)
            {
                page = docPaginator.GetPage(pageNum);

                Visual visual = page.Visual;
                // Each page goes through the Visual overload, so the preview list and the print
                // list stay index-aligned. isLandscape ends up holding the last page's value, and
                // stays false when there are no pages.
                drawingVisuals.Add(GetDrawingVisual(visual, existingOrientation, desiredOrientation, true, out isLandscape, out drawingVisual));
                drawingVisualollectionForPrinting.Add(drawingVisual);
            }
            return drawingVisuals;
        }

        /// <summary>
        /// Given a bitmap, will give what the ui will look like when converted for printing
        /// </summary>
        /// <param name="bmpImage">bitmap</param>
        /// <param name="existingOrientation">current page orientaion</param>
        /// <param name="desiredOrientation">required page orientation</param>
        /// <param name="isMeantForPreview">will the visual be used for show in the preview window?</param>
        /// <param name="isLandscape">whether image is landscape</param>
        /// <param name="drawingVisualForPrint">the modified visual to be used for printing the visual on a paper</param>
        /// <returns>the visual which could be used in the preview window</returns>
        private DrawingVisual GetDrawingVisualCommonFunctionality(BitmapImage bmpImage, PageOrientation existingOrientation, PageOrientation desiredOrientation, bool isMeantForPreview, out bool isLandscape, out DrawingVisual drawingVisualForPrint)
        {
            //// Determining orientation involves the page orientation and the image orientation.

            isLandscape = false;    //// Assume portrait orientation.
            // Landscape can be requested here, and a wide image can also switch it on below.
            if (desiredOrientation == PageOrientation.Landscape)
            {
                isLandscape = true;
            }

            double sourceWidth = bmpImage.Width;
            double sourceHeight = bmpImage.Height;

            //// A wide image without a known page orientation is printed in landscape mode
            if (sourceWidth > sourceHeight && existingOrientation == PageOrientation.Unknown)  //// Possible for files and other non-visual objects not composing the entire print content
            {
                isLandscape = true;
                // The orientation changes before the paper is measured, so fitting uses the
                // landscape paper size.
                desiredOrientation = PageOrientation.Landscape;
            }

            // These ratios keep proportions when only one side is scaled. A zero width or height
            // gives infinite or NaN ratios.
            double heightWidthRatio = sourceHeight / sourceWidth;
            double widthHeightRatio = sourceWidth / sourceHeight;

            double printableAreaWidth = 0, printableAreaHeight = 0, availablePaperWidth = 0, availablePaperHeight = 0, nonprintableMarginTop = 0, nonprintableMarginLeft = 0;

            GetPaperCharacteristics(desiredOrientation, out printableAreaWidth, out printableAreaHeight, out availablePaperWidth, out availablePaperHeight, out nonprintableMarginTop, out nonprintableMarginLeft);

            bool horizontalScalingRequired, verticalScalingRequired, rotationRequired;
            // Fit is tested against the whole paper, while the scale factors below aim at the
            // printable area.
            GetScalingAndRotationFactors(new Size(sourceWidth, sourceHeight), new Size(availablePaperWidth, availablePaperHeight), out horizontalScalingRequired, out verticalScalingRequired, out rotationRequired);

            // Same as horizontal or vertical scaling being required.
            bool applyScaleTransform = horizontalScalingRequired ? true : verticalScalingRequired;

            //// Calculate the actual translational requirements too
            double posX = (availablePaperWidth - sourceWidth) / 2;   //// half the reduction to stop at center
            double posY = (availablePaperHeight - sourceHeight) / 2;   //// half the reduction to stop at center

            ImageBrush imgBrush = new ImageBrush();

            //// Few scaling variables that might get changed based on orientation and scaling
            double scaleX = 0;
            double scaleY = 0;
            //// calculate the ACTUAL height and width to be used for image
            double newWidth = sourceWidth;
            double newHeight = sourceHeight;

            //// There can be 4 cases: no scaling, only horizontal scaling, only vertical scaling, or both.
            if (horizontalScalingRequired && !verticalScalingRequired)   //// This case is when the imgHEIGHT lt paperHeight but imgWIDTH gt paperWidth
            {
                // Width is scaled to the printable width and height follows the aspect ratio, so
                // scaleY equals scaleX. Example: a 1000 x 600 source with 720 printable width on
                // 816 paper gives scale 0.72, a 720 x 432 image and posX 48.
                scaleX = printableAreaWidth / sourceWidth;
                newWidth = sourceWidth * scaleX;
                newHeight = newWidth * heightWidthRatio;
                scaleY = newHeight / sourceHeight;
                posX = (availablePaperWidth - newWidth) / 2;   //// half the reduction to stop at center
                posY = (availablePaperHeight - newHeight) / 2;   //// half the reduction to stop at center
                printableAreaHeight = newHeight;
                printableAreaWidth = newWidth;
            }
            //// This case is when only the height is too big
            else if (verticalScalingRequired && !horizontalScalingRequired)
            {
                // Mirror of the case above. Height is scaled to the printable height and width
                // follows the aspect ratio, so both factors are equal.
                scaleY = printableAreaHeight / sourceHeight;
                newHeight = sourceHeight * scaleY;
                newWidth = newHeight * widthHeightRatio;
                scaleX = newWidth / sourceWidth;
                posX = (availablePaperWidth - newWidth) / 2;   //// half the reduction to stop at center
                posY = (availablePaperHeight - newHeight) / 2;   //// half the reduction to stop at center

                printableAreaHeight = newHeight;
                printableAreaWidth = newWidth;
            }
            //// This case is when the width and height both are bigger... both need scaling.  So first scale with only width dimensions,
            //// then reduce the scale factors until the height fits.
            else if (verticalScalingRequired && horizontalScalingRequired)
            {
                // Starts with width-only scaling, then GetScalingFactor lowers both factors
                // together until the scaled height is below the printable height.
                scaleX = printableAreaWidth / sourceWidth;
                newWidth = sourceWidth * scaleX;
                newHeight = newWidth * heightWidthRatio;
                scaleY = newHeight / sourceHeight;

                GetScalingFactor(sourceHeight, printableAreaHeight, ref scaleX, ref scaleY);
                newWidth = sourceWidth * scaleX;
                newHeight = sourceHeight * scaleY;

                posX = (availablePaperWidth - newWidth) / 2;   //// half the reduction to stop at center
                posY = (availablePaperHeight - newHeight) / 2;   //// half the reduction to stop at center
                printableAreaHeight = newHeight;
                printableAreaWidth = newWidth;
            }

            //// No scaling: the content is drawn at its source size
            if (!applyScaleTransform)
            {
                // The centring offsets from above are never negative here, because unscaled
                // content always fits the paper.
                printableAreaWidth = sourceWidth;
                printableAreaHeight = sourceHeight;
            }

            TransformGroup trnsGroup = new TransformGroup();
            // An empty TransformGroup is an identity transform, so the bitmap passes through
            // unchanged when no scaling applies.
            if (applyScaleTransform)   //// The image is bigger than the paper
            {
                ScaleTransform scaler = new ScaleTransform(scaleX, scaleY);
                trnsGroup.Children.Add(scaler);
            }

            //// Create brush of type imagebrush with the transformed bitmap
            TransformedBitmap trnsfBitmap = new TransformedBitmap();
            // The scale is baked into the bitmap's pixels, so the rectangle drawn below uses the
            // scaled size rather than the source size.
            trnsfBitmap.BeginInit();
            trnsfBitmap.Source = bmpImage;
            trnsfBitmap.Transform = trnsGroup;
            trnsfBitmap.EndInit();
            imgBrush.ImageSource = trnsfBitmap;
            // Stretch.None with centre alignment draws the bitmap at its own size in the middle of
            // the rectangle instead of stretching it to fill.
            imgBrush.Stretch = Stretch.None;
            imgBrush.TileMode = TileMode.None;
            imgBrush.AlignmentX = AlignmentX.Center;
            imgBrush.AlignmentY = AlignmentY.Center;

            //// THIS VISUAL'S SIZE CHANGES only if applyScaleTransform IS TRUE
            drawingVisualForPrint = new DrawingVisual();
            // The print visual holds only the image. Nothing is drawn outside its rectangle.
            using (DrawingContext dc = drawingVisualForPrint.RenderOpen())
            {
                //// Fill the rectangle with imgBrush
                dc.DrawRectangle(imgBrush, null, new Rect(posX, posY, printableAreaWidth, printableAreaHeight));
            }

            //// The visual for display also shows the whole paper.
            DrawingVisual drawingVisualForDisplay = new DrawingVisual();
            using (DrawingContext dtc = drawingVisualForDisplay.RenderOpen())
            {
                //// The whiteSmoke rectangle will show us page ends in the preview FlowDocumentPageViewer
                dtc.DrawRectangle(new SolidColorBrush(Colors.WhiteSmoke), null, new Rect(0, 0, availablePaperWidth, availablePaperHeight));
                // Same brush and rectangle as the print visual, so the preview places content
                // exactly where it prints.
                dtc.DrawRectangle(imgBrush, null, new Rect(posX, posY, printableAreaWidth, printableAreaHeight));
            }

            return drawingVisualForDisplay;
        }

        /// <summary>
        /// Sizes equal to the paper count as fitting. rotationRequired is always false.
        /// </summary>
        internal void GetScalingAndRotationFactors(Size controlSize, Size printableAreaSize, out bool horizontalScalingRequired, out bool verticalScalingRequired, out bool rotationRequired)
        {
            NativePrintSupport nativePrintSupport = NativePrintSupport.Instance;

            rotationRequired = false;

            if (controlSize.Width <= printableAreaSize.Width && controlSize.Height <= printableAreaSize.Height)
            {
                horizontalScalingRequired = false;
                verticalScalingRequired = false;
            }
            else
            {
                if (controlSize.Width > printableAreaSize.Width && controlSize.Height <= printableAreaSize.Height)
                {
                    horizontalScalingRequired = true;
                    verticalScalingRequired = false;
                }
                else if (controlSize.Width <= printableAreaSize.Width && controlSize.Height > printableAreaSize.Height)
                {
                    horizontalScalingRequired = false;
                    verticalScalingRequired = true;
                }
                else
                {
                    horizontalScalingRequired = true;
                    verticalScalingRequired = true;
                }
            }
        }

        /// <summary>
        /// Lowers both factors by the same 0.05 until scaleFactorY times the height is strictly
        /// below the limit. Example: 0.9 at height 1200 with a limit of 1000 gives 1080, then 1020,
        /// then 0.8 gives 960 and stops. Because factors move in whole steps, the result can
        /// undershoot by up to 0.05.
        /// </summary>
        private void GetScalingFactor(double controlSizeHeight, double printableAreaSizeHeight, ref double scaleFactorX, ref double scaleFactorY)
        {
            double extrusion = 0.05;
            while (scaleFactorY * controlSizeHeight >= printableAreaSizeHeight)
            {
                scaleFactorY = scaleFactorY - extrusion;
                scaleFactorX = scaleFactorX - extrusion;
            }
        }

        /// <summary>
        /// Paper size comes from the selected media in 1/96-inch units. Portrait takes the media
        /// width as paper width, and landscape swaps width, height and both margins. The printable
        /// area assumes equal margins on opposite sides. Example: 816 x 1056 media with origin 48
        /// gives 720 x 960 printable.
        /// </summary>
        private void GetPaperCharacteristics(PageOrientation desiredOrientation, out double printableAreaWidth, out double printableAreaHeight, out double availablePaperWidth, out double availablePaperHeight, out double nonprintableMarginTop, out double nonprintableMarginLeft)
        {
            NativePrintSupport nativePrintSupport = NativePrintSupport.Instance;

            // Going by the assignments at the end, settingsPaperHeight holds the paper width and
            // settingsPaperWidth holds the paper height.
            double settingsPaperHeight = nativePrintSupport.SelectedPageMediaSize.Width.Value;
            double settingsPaperWidth = nativePrintSupport.SelectedPageMediaSize.Height.Value;
            double originMarginX = nativePrintSupport.PageImageableArea.OriginWidth;
            double originMarginY = nativePrintSupport.PageImageableArea.OriginHeight;

            if (desiredOrientation == PageOrientation.Landscape)
            {
                settingsPaperHeight = nativePrintSupport.SelectedPageMediaSize.Height.Value;
                settingsPaperWidth = nativePrintSupport.SelectedPageMediaSize.Width.Value;
                originMarginX = nativePrintSupport.PageImageableArea.OriginHeight;
                originMarginY = nativePrintSupport.PageImageableArea.OriginWidth;
            }

            printableAreaWidth = (settingsPaperHeight - (originMarginX * 2));
            printableAreaHeight = (settingsPaperWidth - (originMarginY * 2));

            availablePaperWidth = settingsPaperHeight;
            availablePaperHeight = settingsPaperWidth;

            nonprintableMarginTop = originMarginY;
            nonprintableMarginLeft = originMarginX;
        }

        private static PrintingSupport printSupport = new PrintingSupport();
    }

    class OSLayer
    {
        #region constructor
        public OSLayer()
        {
        }
        #endregion
    }
}
