using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Printing;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using MivoNo.UserControls.WPF.Print.BusinessObjects;
using MivoNo.UserControls.WPF.Print.Enumerations;

namespace MivoNo.UserControls.WPF.Print.Classes
{
    /// <summary>
    /// Talks to the print subsystem: lists the printers, reads the capabilities of a printer into
    /// NativePrintSupport, and sends the print contents to the selected printer. A printer that
    /// writes XPS files is printed to silently, into a file the application is told about.
    /// </summary>
    internal class PrinterLayer
    {
        private static PrinterLayer instance = new PrinterLayer();

        /// <summary>
        /// Queue states in which printing can go on; any other state is reported.
        /// </summary>
        private const PrintQueueStatus ReadyStates = PrintQueueStatus.Printing | PrintQueueStatus.Waiting | PrintQueueStatus.Processing
            | PrintQueueStatus.WarmingUp | PrintQueueStatus.TonerLow | PrintQueueStatus.PowerSave;

        /// <summary>
        /// The longest list of copies offered.
        /// </summary>
        private const int MaxCopies = 99;

        internal delegate void NotifyPrinterReadyStatusEventHandler(PrintQueueStatus printQueueStatus);
        internal delegate void NotifyPrintCompletedEventHandler();
        internal delegate void NotifyOpenPrintEventHandler(string savedLocation);

        /// <summary>
        /// Raised when no printer can be used or the printer is not ready.
        /// </summary>
        internal event NotifyPrinterReadyStatusEventHandler NotifyPrinterStatus;
        internal event NotifyPrintCompletedEventHandler NotifyPrintCompleted;
        /// <summary>
        /// Raised with the file URL of the XPS document written instead of a printout.
        /// </summary>
        internal event NotifyOpenPrintEventHandler NotifySilentPrintingOnXPS;

        private PrinterLayer() { }

        internal static PrinterLayer Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// True when a printer of that full name is installed or connected on this machine.
        /// </summary>
        internal bool IsNativePrinter(string printerName)
        {
            return !string.IsNullOrEmpty(printerName) && FindByName(GetPrintQueues(), printerName) != null;
        }

        /// <summary>
        /// The printer of that full name, or the default printer when it is no longer there (null when there is none).
        /// </summary>
        internal PrintQueue GetPrinterByName(string printerName)
        {
            List<PrintQueue> queues = GetPrintQueues();
            return FindByName(queues, printerName) ?? FindByName(queues, GetDefaultPrinterName());
        }

        /// <summary>
        /// The paper size of that name as the printer describes it, or a size of that name alone.
        /// </summary>
        internal PageMediaSize GetPageMediaSize(PrintQueue printQueue, string pageMediaSizeName)
        {
            if (printQueue != null)
            {
                foreach (PageMediaSize size in printQueue.GetPrintCapabilities().PageMediaSizeCapability)
                {
                    if (string.Equals(size.PageMediaSizeName.ToString(), pageMediaSizeName, StringComparison.OrdinalIgnoreCase))
                    {
                        return size;
                    }
                }
            }
            PageMediaSizeName name;
            return new PageMediaSize(Enum.TryParse(pageMediaSizeName, true, out name) ? name : PageMediaSizeName.Unknown);
        }

        /// <summary>
        /// Fills NativePrintSupport with the printers and with the capabilities and default settings of
        /// the given printer (the default printer when none is given or it is gone). The paper sizes
        /// offered are the printer's sizes among the preferred ones, or all of its sizes when it has
        /// none of them.
        /// </summary>
        internal NativePrintSupport GetPrinterEnvironment(PrintQueue printQueue, List<PageMediaSize> preferredPaperSizes)
        {
            NativePrintSupport nativePrintSupport = NativePrintSupport.Instance;
            int printerIndex = -1;
            nativePrintSupport.BeginRefill();
            try
            {
                if (nativePrintSupport.NativePrintersCollection.Count == 0)
                {
                    GetPrintQueues().ForEach(nativePrintSupport.NativePrintersCollection.Add);
                }
                List<PrintQueue> printers = nativePrintSupport.NativePrintersCollection.ToList();
                PrintQueue selected = (printQueue == null ? null : FindByName(printers, printQueue.FullName))
                    ?? FindByName(printers, GetDefaultPrinterName()) ?? printers.FirstOrDefault();
                printerIndex = printers.IndexOf(selected);

                nativePrintSupport.ClearCapabilities();
                if (selected == null)
                {
                    nativePrintSupport.SetSelections(-1, -1, -1, -1, -1, -1, false, false);
                }
                else
                {
                    PrintTicket ticket = selected.UserPrintTicket ?? selected.DefaultPrintTicket;
                    PrintCapabilities capabilities = selected.GetPrintCapabilities(ticket);
                    AddAll(nativePrintSupport.OrientationCollection, capabilities.PageOrientationCapability);
                    AddAll(nativePrintSupport.DuplexingCollection, capabilities.DuplexingCapability);
                    AddAll(nativePrintSupport.InputTrayCollection, capabilities.InputBinCapability);
                    AddAll(nativePrintSupport.PageMediaTypeCollection, capabilities.PageMediaTypeCapability);
                    AddAll(nativePrintSupport.PrintQualityCollection, capabilities.OutputQualityCapability);
                    List<PageMediaSize> sizes = (from preferred in preferredPaperSizes ?? new List<PageMediaSize>()
                                                 from size in capabilities.PageMediaSizeCapability
                                                 where size.PageMediaSizeName != null && size.PageMediaSizeName == preferred.PageMediaSizeName
                                                 select size).Distinct().ToList();
                    AddAll(nativePrintSupport.PageMediaSizeCollection, sizes.Count > 0 ? sizes : capabilities.PageMediaSizeCapability.ToList());
                    for (int copies = 1; copies <= Math.Min(capabilities.MaxCopyCount ?? 1, MaxCopies); copies++)
                    {
                        nativePrintSupport.CopiesCollection.Add(copies);
                    }
                    nativePrintSupport.PageImageableArea = capabilities.PageImageableArea;

                    PageMediaSize ticketSize = ticket.PageMediaSize == null ? null
                        : nativePrintSupport.PageMediaSizeCollection.FirstOrDefault(s => s.PageMediaSizeName == ticket.PageMediaSize.PageMediaSizeName);
                    nativePrintSupport.SetSelections(printerIndex,
                        IndexOrFirst(nativePrintSupport.PageMediaSizeCollection, ticketSize),
                        IndexOrFirst(nativePrintSupport.InputTrayCollection, ticket.InputBin ?? InputBin.AutoSelect),
                        IndexOrFirst(nativePrintSupport.PageMediaTypeCollection, ticket.PageMediaType ?? PageMediaType.Plain),
                        IndexOrFirst(nativePrintSupport.PrintQualityCollection, ticket.OutputQuality ?? OutputQuality.Normal),
                        IndexOrFirst(nativePrintSupport.CopiesCollection, 1),
                        ticket.PageOrientation == PageOrientation.Landscape,
                        ticket.Duplexing == Duplexing.TwoSidedLongEdge || ticket.Duplexing == Duplexing.TwoSidedShortEdge);
                }
            }
            finally
            {
                nativePrintSupport.EndRefill();
            }
            if (nativePrintSupport.PageImageableArea == null && NotifyPrinterStatus != null)
            {
                // No printer, or one that gives no printable area: nothing can be laid out or printed.
                NotifyPrinterStatus(PrintQueueStatus.NotAvailable);
            }
            return nativePrintSupport;
        }

        /// <summary>
        /// Prints the contents on the selected printer with the selected settings, each page in its
        /// own orientation. A printer that is not ready is reported instead.
        /// </summary>
        internal void Print(List<PrintContent> printContents, PrintContentEnum contentType)
        {
            NativePrintSupport nativePrintSupport = NativePrintSupport.Instance;
            PrintQueue printQueue = nativePrintSupport.NativePrintersCollection.ElementAtOrDefault(nativePrintSupport.SelectedPrinterIndex);
            if (printQueue != null)
            {
                printQueue.Refresh();
            }
            if (printQueue == null || (printQueue.QueueStatus & ~ReadyStates) != PrintQueueStatus.None)
            {
                if (NotifyPrinterStatus != null)
                {
                    NotifyPrinterStatus(printQueue == null ? PrintQueueStatus.NotAvailable : printQueue.QueueStatus);
                }
                return;
            }

            PrintTicket printTicket = Conversion.ConvertToPrintTicket((printQueue.UserPrintTicket ?? printQueue.DefaultPrintTicket).Clone());
            printTicket.Duplexing = Conversion.ConvertToPrintingPreference().Duplexing;
            printTicket = printQueue.MergeAndValidatePrintTicket(printQueue.DefaultPrintTicket, printTicket).ValidatedPrintTicket;

            string description = printQueue.Description ?? string.Empty;
            if (description.ToLowerInvariant().Contains("xps"))
            {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "PelnoRexXPSFiles");
                Directory.CreateDirectory(folder);
                string filePath = Path.Combine(folder, DateTime.Now.ToString("yyyyMMddHHmmss") + ".xps");
                using (Package package = Package.Open(filePath, FileMode.Create))
                {
                    XpsDocument document = new XpsDocument(package);
                    Write(XpsDocument.CreateXpsDocumentWriter(document), printContents, printTicket);
                    document.Close();
                }
                if (NotifySilentPrintingOnXPS != null)
                {
                    NotifySilentPrintingOnXPS("file:///" + filePath.Replace("\\", "/"));
                }
            }
            else
            {
                Write(PrintQueue.CreateXpsDocumentWriter(printQueue), printContents, printTicket);
            }
            if (NotifyPrintCompleted != null)
            {
                NotifyPrintCompleted();
            }
        }

        private static void Write(XpsDocumentWriter writer, List<PrintContent> printContents, PrintTicket printTicket)
        {
            VisualsToXpsDocument collator = (VisualsToXpsDocument)writer.CreateVisualsCollator(printTicket, printTicket);
            collator.BeginBatchWrite();
            foreach (PrintContent printContent in printContents)
            {
                PrintTicket pageTicket = printTicket.Clone();
                pageTicket.PageOrientation = printContent.PrintOrientation;
                collator.Write(printContent.PrintVisual, pageTicket);
            }
            collator.EndBatchWrite();
        }

        private static List<PrintQueue> GetPrintQueues()
        {
            // The server is left open: the queues keep using it for their capabilities and jobs.
            return new LocalPrintServer().GetPrintQueues(new EnumeratedPrintQueueTypes[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections }).ToList();
        }

        private static string GetDefaultPrinterName()
        {
            try
            {
                PrintQueue defaultQueue = LocalPrintServer.GetDefaultPrintQueue();
                return defaultQueue == null ? null : defaultQueue.FullName;
            }
            catch (PrintQueueException)
            {
                return null;
            }
        }

        private static PrintQueue FindByName(IEnumerable<PrintQueue> queues, string printerName)
        {
            return queues.FirstOrDefault(q => string.Equals(q.FullName, printerName, StringComparison.OrdinalIgnoreCase));
        }

        private static void AddAll<T>(ICollection<T> target, IEnumerable<T> source)
        {
            foreach (T item in source)
            {
                target.Add(item);
            }
        }

        private static int IndexOrFirst<T>(IList<T> list, T item)
        {
            return list.Count == 0 ? -1 : Math.Max(list.IndexOf(item), 0);
        }
    }
}
