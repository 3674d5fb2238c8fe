/*
 * Maps a print queue status to a user-facing message looked up in application resources. Busy,
 * offline, paused and similar statuses give ERR_PrinterNotAvailable. Paper faults give
 * ERR_PrinterPaperProblem and NoToner gives ERR_PrinterTonnerProblem. Other fault statuses give
 * ERR_PrinterProblem, and normal working states give an empty string.
 */
using System.Printing;
using System.Windows;

namespace MivoNo.UserControls.WPF.Print.Exception_Handling
{
    internal static class ExceptionHandler
    {
        /// <summary>
        /// Get the lcoalized exception message based on the printer status
        /// </summary>
        /// <param name="PrintStatus"></param>
        /// <returns></returns>
        public static string GetLocalizedPrintQueueStatusMessage(PrintQueueStatus PrintStatus)
        {
            
            // Callers receive an empty string for statuses that need no message.
            string strException = string.Empty;
            // PrintQueueStatus is a flags enumeration, but each case matches one exact value. A
            // combined status such as Paused with Error matches no case and takes the default
            // branch.
            switch (PrintStatus)
            {                
                case PrintQueueStatus.Busy:
                    // FindResource throws when the key is absent from application resources, so
                    // every key used here must be defined there.
                    strException = Application.Current.FindResource("ERR_PrinterNotAvailable").ToString();
                    break;
                case PrintQueueStatus.DoorOpen:
                    strException = Application.Current.FindResource("ERR_PrinterProblem").ToString();
                    break;
                case PrintQueueStatus.Error:
                    strException = Application.Current.FindResource("ERR_PrinterNotAvailable").ToString();
                    break;
                case PrintQueueStatus.IOActive:
                    strException = Application.Current.FindResource("ERR_PrinterNotAvailable").ToString();
                    break;
                case PrintQueueStatus.Initializing:
                    strException = Application.Current.FindResource("ERR_PrinterNotAvailable").ToString();
                    break;
                case PrintQueueStatus.ManualFeed:
                    strException = Application.Current.FindResource("ERR_PrinterNotAvailable").ToString();
                    break;
                case PrintQueueStatus.NoToner:
                    // The key must match the resource dictionary entry exactly as spelled.
                    strException = Application.Current.FindResource("ERR_PrinterTonnerProblem").ToString();
                    break;
                case PrintQueueStatus.NotAvailable:
                    strException = Application.Current.FindResource("ERR_PrinterNotAvailable").ToString();
                    break;
                case PrintQueueStatus.Offline:
                    strException = Application.Current.FindResource("ERR_PrinterNotAvailable").ToString();
                    break;
                case PrintQueueStatus.OutOfMemory:
                    strException = Application.Current.FindResource("ERR_PrinterNotAvailable").ToString();
                    break;
                case PrintQueueStatus.OutputBinFull:
                    strException = Application.Current.FindResource("ERR_PrinterProblem").ToString();
                    break;
                case PrintQueueStatus.PagePunt:
                    strException = Application.Current.FindResource("ERR_PrinterProblem").ToString();
                    break;
                case PrintQueueStatus.PaperJam:
                    strException = Application.Current.FindResource("ERR_PrinterPaperProblem").ToString();
                    break;
                case PrintQueueStatus.PaperOut:
                    strException = Application.Current.FindResource("ERR_PrinterPaperProblem").ToString();
                    break;
                case PrintQueueStatus.PaperProblem:
                    strException = Application.Current.FindResource("ERR_PrinterPaperProblem").ToString();
                    break;
                case PrintQueueStatus.Paused:
                    strException = Application.Current.FindResource("ERR_PrinterNotAvailable").ToString();
                    break;
                case PrintQueueStatus.PendingDeletion:
                    strException = Application.Current.FindResource("ERR_PrinterProblem").ToString();
                    break;                
                case PrintQueueStatus.ServerUnknown:
                    strException = Application.Current.FindResource("ERR_PrinterProblem").ToString();
                    break;
                case PrintQueueStatus.UserIntervention:
                    strException = Application.Current.FindResource("ERR_PrinterProblem").ToString();
                    break;                
                // None, and these working or advisory states including TonerLow and PowerSave,
                // leave the message empty.
                case PrintQueueStatus.None:
                case PrintQueueStatus.Printing:
                case PrintQueueStatus.Waiting:
                case PrintQueueStatus.Processing:
                case PrintQueueStatus.WarmingUp:
                case PrintQueueStatus.TonerLow:
                case PrintQueueStatus.PowerSave:
                    break;
                default:
                    // Any other value, including combined flags, falls back to the general printer
                    // problem message.
                    strException = Application.Current.FindResource("ERR_PrinterProblem").ToString();
                    break;
            }
            return strException;
        }
    }
}
