/*
 * Prints a list of WPF visuals on the default print queue, or saves them to a timestamped .xps
 * file when that queue is an XPS writer, and can also report the printable area of the default
 * printer. Print reads the default queue from a local print server. If the queue is offline, out
 * of toner, has a paper problem or is in another fault state, it throws an exception with a
 * localized message. Otherwise it collates the visuals into one batch, and SetVisualMargin adjusts
 * each PrintLayout page first. The print server is created in the constructor and disposed by
 * Print. The ticket that SetPaper edits is assigned only inside Print.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Printing;
using System.Windows.Controls;
using System.IO.Packaging;
using System.IO;
using System.Windows.Annotations.Storage;
using System.Windows.Xps.Packaging;
using System.Windows.Documents.Serialization;
using System.ComponentModel;
using System.Collections.Generic;
using LorvoVan.Common;
using BelreRio.DAL.Common;
using System.Windows.Xps;


namespace BelreRio.Controls
{
    public class PrintObject
    {
        #region Class members
        /// <summary>
        /// Created once per instance and disposed at the end of Print, including its error exits.
        /// </summary>
        private LocalPrintServer locPrinter;
        private PrintQueue quePrinter = null;
        private XpsDocumentWriter wrtXPSDoc;
        /// <summary>
        /// Stays null until Print assigns the queue's default ticket, so SetPaper has no effect
        /// before a Print call.
        /// </summary>
        private PrintTicket tktPrinter = null;
        #endregion Class Member

        #region Constructor
        public PrintObject()
        {
            this.locPrinter = new LocalPrintServer();
        }
        #endregion Constructor

        #region Methods
        /// <summary>
        /// Applies the requested orientation, then flips it when the shape of PrintSize differs
        /// from the shape of the ticket's media. Example: Portrait with an 800x600 size on 793x1122
        /// media gives 2 versus 1, so the result is Landscape. Width equal to height counts as the
        /// tall shape.
        /// </summary>
        public void SetPaper(PageOrientation Orientation, Size PrintSize)
        {
            if (tktPrinter != null)
            {
                tktPrinter.PageOrientation = Orientation;
                int nOrientation1 = 1;
                int nOrientation2 = 1;
                //Get Orientation of Normal Size
                if (PrintSize.Width > PrintSize.Height)
                    nOrientation1 = 2;

                //Get Orientation of System Size
                if (tktPrinter.PageMediaSize.Width > tktPrinter.PageMediaSize.Height)
                    nOrientation2 = 2;

                //Swap Orientation of the Printer Supported Print Size
                if (nOrientation1 != nOrientation2)
                {
                    // Only Portrait and Landscape are swapped; other orientations are left as set.
                    if (tktPrinter.PageOrientation == PageOrientation.Portrait)
                        tktPrinter.PageOrientation = PageOrientation.Landscape;
                    else if (tktPrinter.PageOrientation == PageOrientation.Landscape)
                        tktPrinter.PageOrientation = PageOrientation.Portrait;
                }
            }

        }
        /// <summary>
        /// Get the Size of the paper from the printer
        /// </summary>
        /// <returns></returns>
        public Size GetPapaerSize()
        {
            try
            {
                // Reads the imageable area that the default ticket allows on the default queue, in
                // WPF device-independent units of 1/96 inch.
                PrintQueue PrinterQueue = this.locPrinter.DefaultPrintQueue;
                PrintCapabilities PrintCap = PrinterQueue.GetPrintCapabilities(PrinterQueue.DefaultPrintTicket);
                return new Size(PrintCap.PageImageableArea.ExtentWidth, PrintCap.PageImageableArea.ExtentHeight);
            }
            catch (Exception)
            {
                // Any failure, such as having no default printer, yields 0x0, so callers should
                // treat a zero size as unavailable.
                return new Size(0, 0);
            }
        }
        public string Print(object obj)
        {
            // obj is expected to be a List<Visual>; the as cast gives null for any other type.
            List<Visual> visuals = obj as List<Visual>;
            // Stays empty unless the XPS-file branch runs, so an empty return means the output
            // went to the printer or nothing was written.
            string strXPSFilePath = string.Empty;
            try
            {
                //Get the default printer queue. This assumes a default has been setup.
                locPrinter.Refresh();
                quePrinter = locPrinter.DefaultPrintQueue;
                // Labels the job in the queue with a localized resource string.
                quePrinter.CurrentJobSettings.Description = BelreRio.Controls.UpdateUI.GetResourceValue("Label_Note");
            }
            catch (Exception)
            {
                // A failure to reach the default queue is reported as printer not available, after
                // the server is released.
                locPrinter.Dispose();
                throw new Exception(Application.Current.FindResource("ERR_PrinterNotAvailable").ToString());
            }

            //Check whether the status of the selected printer is ready or not
            if (quePrinter.IsNotAvailable || quePrinter.IsOffline || quePrinter.IsServerUnknown)
            {
                locPrinter.Dispose();
                throw new Exception(Application.Current.FindResource("ERR_PrinterNotAvailable").ToString());
            }

            //Check the toner of the selected printer
            if (!quePrinter.HasToner)
            {
                locPrinter.Dispose();
                throw new Exception(Application.Current.FindResource("ERR_PrinterTonnerProblem").ToString());
            }

            //Check the paper problem
            if (quePrinter.IsOutOfPaper || quePrinter.HasPaperProblem || quePrinter.IsManualFeedRequired || quePrinter.IsPaperJammed || quePrinter.PagePunt)
            {
                locPrinter.Dispose();
                throw new Exception(Application.Current.FindResource("ERR_PrinterPaperProblem").ToString());
            }

            //Check the printer cover is open
            if (quePrinter.IsDoorOpened)
            {
                locPrinter.Dispose();
                throw new Exception(Application.Current.FindResource("ERR_PrinterProblem").ToString());
            }

            // Fault states not caught by the checks above share the generic printer-problem
            // message with the open-door check. The order of the checks decides which message
            // appears first.
            if (quePrinter.IsInError || quePrinter.IsOutputBinFull || quePrinter.NeedUserIntervention)
            {
                locPrinter.Dispose();
                throw new Exception(Application.Current.FindResource("ERR_PrinterProblem").ToString());
            }
            // This writer is bound to the physical queue and is used only by the non-XPS branch.
            // The cancellation handler is attached to it.
            wrtXPSDoc = PrintQueue.CreateXpsDocumentWriter(quePrinter);

            wrtXPSDoc.WritingCancelled +=
              new WritingCancelledEventHandler(
                  wrtXPSDoc_WritingCancelled);
            // The queue's default ticket, which the non-XPS branch sends with every visual.
            tktPrinter = quePrinter.DefaultPrintTicket;
            if (tktPrinter != null)
            {
                try
                {
                    // ToLower makes the description match case-insensitive, so a queue whose
                    // description contains "XPS" in any case is treated as a file writer.
                    if (quePrinter.IsXpsDevice || quePrinter.Description.ToLower().Contains("xps"))
                    {
                        //Write to the PelnoRexXPSFiles directory in My Documents
                        string myDocsDir = BelreRio.DAL.Common.CommonDataFunctions.ModifyString(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                        string sharedDocumentsDir = CommonDataFunctions.ModifyStringForPrint(myDocsDir);
                        if (!System.IO.Directory.Exists(sharedDocumentsDir))
                        {
                            System.IO.Directory.CreateDirectory(sharedDocumentsDir);
                        }
                        string BelreRioDir = sharedDocumentsDir + "\\PelnoRexXPSFiles";
                        if (!System.IO.Directory.Exists(BelreRioDir))
                        {
                            System.IO.Directory.CreateDirectory(BelreRioDir);
                        }
                        // Names the file with a timestamp to the second. FileMode.Create below
                        // overwrites an existing file, so two prints within the same second share
                        // one file.
                        strXPSFilePath = BelreRioDir + "\\" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xps";
                        Package package = Package.Open(strXPSFilePath, FileMode.Create);
                        XpsDocument document = new XpsDocument(package);
                        XpsDocumentWriter xdw = XpsDocument.CreateXpsDocumentWriter(document);
                        // Collating the visuals gives one multi-page document instead of one
                        // document per visual.
                        VisualsToXpsDocument vxdXPSDocument = xdw.CreateVisualsCollator() as VisualsToXpsDocument;
                        foreach (Visual visualPrint in visuals)
                        {
                            //To Set the Print Layout Margin as 5=>Left,20=>Top,5=>Right,0=>Bottom
                            SetVisualMargin(true, visualPrint);
                            vxdXPSDocument.Write(visualPrint);
                        }
                        // The batch must be ended before the document and then the package are
                        // closed, so the collated pages are flushed into the file first.
                        vxdXPSDocument.EndBatchWrite();
                        document.Close();
                        package.Close();

                        //Reformat the XPS File path as a file URI
                        strXPSFilePath = strXPSFilePath.Replace("\\", "/");
                        strXPSFilePath = "file:///" + strXPSFilePath;


                    }
                    else
                    {
                        VisualsToXpsDocument ctrXPSPrinting = wrtXPSDoc.CreateVisualsCollator() as VisualsToXpsDocument;
                        // Forces A4 media on the ticket, whatever the printer's default size is.
                        tktPrinter.PageMediaSize = new PageMediaSize(PageMediaSizeName.ISOA4);
                        // An empty list writes nothing and never opens a batch.
                        if (visuals.Count > 0)
                        {
                            try
                            {
                                for (int iIndex = 0; iIndex < visuals.Count; iIndex++)
                                {
                                    //To Set the Print Layout Margin as 50=>Left,0=>Top,0=>Right,0=>Bottom
                                    SetVisualMargin(false, visuals[iIndex]);
                                    // Passing the ticket with each visual applies the A4 setting
                                    // to every page.
                                    ctrXPSPrinting.Write(visuals[iIndex], tktPrinter);
                                }
                            }
                            catch (Exception exp)
                            {
                                if (exp is PrintingCanceledException)
                                {
                                    throw new Exception(Application.Current.FindResource("ERR_PrintingCancelled").ToString());
                                }
                                else if (exp is IOException && quePrinter.IsXpsDevice)
                                {
                                    //Throw message if the file is in use
                                    //Pls make sure that another file of the same name does not already exist in the same location and that no applications are using the file.
                                    throw new Exception(Application.Current.FindResource("ERR_PrinterFileInUse").ToString());
                                }
                                else
                                {
                                    // Clearing the collator makes the finally block skip
                                    // EndBatchWrite after an unexpected error; the error is only
                                    // logged.
                                    ctrXPSPrinting = null;
                                    ExceptionLogger.AppendToLog(exp);
                                }
                            }
                            finally
                            {
                                // Closes the batch after success and after the two exceptions
                                // rethrown above.
                                if (ctrXPSPrinting != null)
                                    ctrXPSPrinting.EndBatchWrite();
                            }
                        }
                    }
                }
                catch (Exception exp)
                {
                    // Maps cancellation and file-in-use errors from either branch to localized
                    // messages, and releases the print server before throwing.
                    if (exp is PrintingCanceledException)
                    {
                        //Dispose the locPrinter in case of the exception
                        locPrinter.Dispose();
                        throw new Exception(Application.Current.FindResource("ERR_PrintingCancelled").ToString());
                    }
                    else if (exp is IOException)
                    {
                        //Dispose the locPrinter in case of the exception
                        locPrinter.Dispose();
                        throw new Exception(Application.Current.FindResource("ERR_PrinterFileInUse").ToString());
                    }
                    else
                    {
                        // Any other error is logged and not rethrown, so Print still disposes the
                        // server and returns the path built so far.
                        ExceptionLogger.AppendToLog(exp);
                    }
                }

            }
            //Dispose the locPrinter after printing
            locPrinter.Dispose();
            // Returns the file URI from the XPS branch, or an empty string otherwise.
            return strXPSFilePath;
        }
        private void SetVisualMargin(bool IsXPSSelected, Visual VisualPrint)
        {
            // Only PrintLayout visuals with a grdMain grid get a margin; any other visual is
            // written unchanged.
            if (VisualPrint is PrintLayout)
            {
                Grid targetGrid = (VisualPrint as PrintLayout).grdMain;
                if (targetGrid != null)
                {
                    if (IsXPSSelected)
                        targetGrid.Margin = new Thickness(5, 20, 5, 0);
                    else
                        targetGrid.Margin = new Thickness(50, 0, 0, 0);
                    // Forces layout at once so the new margin is already applied when the collator
                    // serializes the visual.
                    targetGrid.UpdateLayout();
                }
            }
        }
        private void wrtXPSDoc_WritingCancelled(object sender, WritingCancelledEventArgs e)
        {
            // Turns the writer's cancellation notification into an exception whose message is
            // WritingCancelled.
            Exception exp = new Exception("WritingCancelled");
            throw exp;
        }
        #endregion Methods
    }
}
