using System;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Media;
using System.Printing;
using MivoNo.UserControls.WPF.Print.Enumerations;
using MivoNo.UserControls.WPF.Print.BusinessObjects;
using MivoNo.UserControls.WPF.Print.Exception_Handling;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.ComponentModel;

namespace MivoNo.UserControls.WPF.Print.Classes
{
    /// <summary>
    /// Represents the Business logic layer that supports collaboration between the user interface, repository and database layers.
    /// </summary>
    internal class BusinessLayer
    {
        #region Private

        /// <summary>
        /// Represents the collection of FlowDocuments page that is to be printed.
        /// </summary>
        #region FlowDocumentCollection
        /// <summary>
        /// Represents the collection of FlowDocuments page that is to be printed.
        /// </summary>
        private List<FlowDocument> flowDocumentCollection;
        #endregion

        /// <summary>
        /// Represents the collection of Visuals page that is to be printed.
        /// </summary>
        #region VisualCollection
        /// <summary>
        /// Represents the collection of Visual page that is to be printed.
        /// </summary>
        private List<Visual> visualCollection;
        #endregion

        /// <summary>
        /// Represents the collection of Uri's page that is to be printed.
        /// </summary>
        #region UriCollection
        /// <summary>
        /// Represents the collection of Uri's page that is to be printed.
        /// </summary>
        private List<Uri> uriCollection;
        #endregion

        #region UIElementCollection
        /// <summary>
        /// Represents the collection of UIElement's page that is to be printed.
        /// </summary>
        private List<UIElement> uiElementCollection;
        #endregion

        #region ImageSourceCollection
        /// <summary>
        /// Represents the collection of ImageSource's page that is to be printed.
        /// </summary>
        private List<ImageSource> imageSourceCollection;
        #endregion
        /// <summary>
        /// An instance of the printerLayer for getting printing environment.
        /// </summary>
        #region PrinterLayer
        /// <summary>
        /// An instance of the printerLayer for getting printing environment.
        /// </summary>
        private PrinterLayer printerLayer;
        #endregion

        /// <summary>
        /// An instance of the dataLayer for getting print settings from database.
        /// </summary>
        #region DataLayer
        /// <summary>
        /// An instance of the dataLayer for getting print settings from database.
        /// </summary>
        private DataLayer dataLayer;
        #endregion

        /// <summary>
        /// An instance of the preview generator for building previews collection.
        /// </summary>
        #region PreviewGenerator
        /// <summary>
        /// An instance of the preview generator for building previews collection.
        /// </summary>
        private PreviewGenerator previewGenerator;
        #endregion


        /// <summary>
        /// Represents the name of the application invoking the print engine.
        /// </summary>
        #region ApplicationName
        /// <summary>
        /// Represents the name of the application invoking the print engine.
        /// </summary>
        private string applicationName;
        #endregion

        /// <summary>
        /// Represents the application identifier for the application invoking the print engine.
        /// </summary>
        #region ApplicationId
        /// <summary>
        /// Represents the application identifier for the application invoking the print engine.
        /// </summary>
        private string applicationId;
        #endregion

        /// <summary>
        /// Represents the application specific paper sizes that is saved in XML.
        /// </summary>
        #region PreferredPaperSizeCollectionFromXML
        /// <summary>
        /// Represents the application specific paper sizes that is saved in XML.
        /// </summary>
        private List<PageMediaSize> preferredPaperSizeCollectionFromXML = new List<PageMediaSize>();
        #endregion

        /// <summary>
        /// Represents the application specific paper sizes that is sent from application during each print.
        /// </summary>
        #region PreferredPaperSizeCollectionFromApplication
        /// <summary>
        /// Represents the application specific paper sizes that is sent from application during each print.
        /// </summary>
        private List<PageMediaSize> preferredPaperSizeCollectionFromApplication = new List<PageMediaSize>();
        #endregion

        /// <summary>
        /// Represents the savedPreferences during print invocation.
        /// </summary>
        #region SavedPreferences
        /// <summary>
        /// Represents the savedPreferences during print invocation.
        /// </summary>
        private PrintingPreferences savedPreferences;
        #endregion

        /// <summary>
        /// Represents the type of content that is to be printed.
        /// </summary>
        #region ContentType
        /// <summary>
        /// Represents the type of content that is to be printed.
        /// </summary>
        private PrintContentEnum contentType = PrintContentEnum.Unsupported;
        #endregion

        /// <summary>
        /// Represents the collection of print content.
        /// </summary>
        #region PrintContentCollection
        /// <summary>
        /// Represents the collection of print content.
        /// </summary>
        private List<PrintContent> printContentCollection = new List<PrintContent>();
        #endregion

        /// <summary>
        /// Represents the data store for Landscape Page Previews. This instance shall be used to preserve the previews build in Landscape mode in order to facilitate faster refresh.
        /// </summary>
        #region PreviewContentCollectionLandscapeOrientation
        /// <summary>
        /// Represents the data store for Landscape Page Previews. This instance shall be used to preserve the previews build in Landscape mode in order to facilitate faster refresh.
        /// </summary>
        private ObservableCollection<PreviewContent> previewContentCollectionLandscapeOrientation;
        #endregion

        /// <summary>
        /// Represents the data store for Portrait Page Previews. This instance shall be used to preserve the previews build in Portrait mode in order to facilitate faster refresh.
        /// </summary>
        #region PreviewContentCollectionPortraitOrientation
        /// <summary>
        /// Represents the data store for Portrait Page Previews. This instance shall be used to preserve the previews build in Portrait mode in order to facilitate faster refresh.
        /// </summary>
        private ObservableCollection<PreviewContent> previewContentCollectionPortraitOrientation;
        #endregion

        /// <summary>
        /// Represents the data store for Automatic Page Previews. This instance shall be used to preserve the previews build in AutomaticOrientation mode in order to facilitate faster refresh.
        /// </summary>
        #region PreviewContentCollectionAutoOrientation
        /// <summary>
        /// Represents the data store for Automatic Page Previews. This instance shall be used to preserve the previews build in AutomaticOrientation mode in order to facilitate faster refresh.
        /// </summary>
        private ObservableCollection<PreviewContent> previewContentCollectionAutoOrientation;
        #endregion

        /// <summary>
        /// Represents whether the print engine is in an error state or not.
        /// </summary>
        #region IsInErrorState
        /// <summary>
        /// Represents whether the print engine is in an error state or not.
        /// </summary>
        private bool isInErrorState;
        #endregion

        #endregion

        #region Internal

        #region ApplicationName
        /// <summary>
        /// Represents the name of the application invoking the print engine.
        /// </summary>
        internal string ApplicationName
        {
            get
            {
                return applicationName;
            }
            set
            {
                applicationName = value;
            }
        }
        #endregion

        #region ApplicationId
        /// <summary>
        /// Represents the application identifier for the application invoking the print engine.
        /// </summary>
        internal string ApplicationId
        {
            get
            {
                return applicationId;
            }
            set
            {
                applicationId = value;
            }
        }
        #endregion

        #region DataSource
        /// <summary>
        /// Represents the print support setup necessary for the print engine's UI to be databound.
        /// </summary>
        internal NativePrintSupport nativePrintSupport;
        #endregion

        /// <summary>
        /// Represents the event that shall be triggered to display the message box.
        /// </summary>
        /// <param name="message">Represents the message to be shown in the message box.</param>
        /// <param name="sender">The object invoking the event.</param>
        /// <param name="isYesNoDialog">Indicates whether the message box asks a Yes/No. 
        /// If true, displays both Yes and No buttons. If false, displays only OK button.</param>
        /// <param name="allowNegation">Indicates if single OK button is to be shown if isYesNoDialog is false, else, the button's content 
        /// is set to result of Conversion.ConvertMessageToResult(message).</param>
        #region ShowMessageBoxForMessage
        internal event ShowMessageBoxMessageEventHandler ShowMessageBoxForMessage;
        internal delegate void ShowMessageBoxMessageEventHandler(string message, object sender, bool isYesNoDialog, bool allowNegation);
        #endregion

        #region NotifyPrintCompleted
        internal event NotifyPrintCompletedEventHandler NotifyPrintCompleted;
        internal delegate void NotifyPrintCompletedEventHandler();
        #endregion

        internal event NotifyOpenPrintEventHandler NotifyOpenPrint;
        internal delegate void NotifyOpenPrintEventHandler(string SavedLocation);

        #endregion

        #region Internal Constructor
        /// <summary>
        /// Constructor for BusinessLayer class.
        /// </summary>
        internal BusinessLayer()
        {
            try
            {
                printerLayer = PrinterLayer.Instance;
                // PrinterLayer is a shared instance, so these subscriptions are removed in Reset.
                printerLayer.NotifyPrinterStatus += new PrinterLayer.NotifyPrinterReadyStatusEventHandler(printerLayer_NotifyPrinterStatus);
                printerLayer.NotifyPrintCompleted += new PrinterLayer.NotifyPrintCompletedEventHandler(printerLayer_NotifyPrintCompleted);
                printerLayer.NotifySilentPrintingOnXPS += new PrinterLayer.NotifyOpenPrintEventHandler(printerLayer_NotifyOpenPrint);
                previewGenerator = new PreviewGenerator();

                dataLayer = new DataLayer();
            }
            catch (Exception ex)
            {
                // Construction failures are only logged, which can leave the layers unset.
                ExceptionLogger.AppendToLog(ex);
            }
        }
        #endregion

        void printerLayer_NotifyOpenPrint(string SavedLocation)
        {
            if (NotifyOpenPrint != null)
            {
                NotifyOpenPrint(SavedLocation);
            }
        }

        void printerLayer_NotifyPrintCompleted()
        {
            if (NotifyPrintCompleted != null)
            {
                NotifyPrintCompleted();
            }
        }

        #region Internal Methods
        #region Try-catch
        /// <summary>
        /// Initiates the native print settings and assigns to nativePrintSupport.
        /// Retrieves saved printing preferences (if any) for current user and associated application.
        /// </summary>
        internal void InstantiatePrintSupport(Visibility previousButtonVisibility)
        {
            try
            {
                nativePrintSupport = NativePrintSupport.Instance;
                nativePrintSupport.PreviousButtonVisibility = previousButtonVisibility;

                nativePrintSupport.PropertyChanged += new PropertyChangedEventHandler(nativePrintSupport_PropertyChanged);
                // A null result, including a failed lookup that was logged, falls back to the
                // default printer settings below.
                savedPreferences = this.GetSavedPrintSettings(applicationName, applicationId);
                if (savedPreferences != null)
                {
                    // The saved printer's queue and full name select the printer whose settings
                    // are loaded.
                    this.GetPrintSettings(savedPreferences.Printer, savedPreferences.Printer.FullName);
                }
                else
                {
                    this.GetPrintSettings(null,string.Empty);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }
        #endregion

        /// <summary>
        /// Event handler for capturing status change for printer.
        /// </summary>
        /// <param name="printQueueStatus">Represents the latest state of the printer.</param>
        #region PrinterStatus
        private void printerLayer_NotifyPrinterStatus(PrintQueueStatus printQueueStatus)
        {
            // Any status reported by the printer layer is treated as an error, which blocks
            // later SetPrintContents calls until Reset.
            isInErrorState = true;
            if (ShowMessageBoxForMessage != null)
            {
                // The message box is shown with an OK-only button.
                ShowMessageBoxForMessage(ExceptionHandler.GetLocalizedPrintQueueStatusMessage(printQueueStatus), null, false, false);
            }
        }
        #endregion

        /// <summary>
        /// Decrement value for CurrentSelectedPreviewImage for navigation and cycling.
        /// </summary>
        #region CurrentSelectedPreviewImage decrement
        /// <summary>
        /// Decrement value for CurrentSelectedPreviewImage for navigation and cycling.
        /// </summary>
        internal void MoveToPreviousImagePreview()
        {
            nativePrintSupport.CurrentSelectedPreviewImage--;
        }
        #endregion

        /// <summary>
        /// Increment value for CurrentSelectedPreviewImage for navigation and cycling.
        /// </summary>
        #region CurrentSelectedPreviewImage increment
        /// <summary>
        /// Increment value for CurrentSelectedPreviewImage for navigation and cycling.
        /// </summary>
        internal void MoveToNextImagePreview()
        {
            nativePrintSupport.CurrentSelectedPreviewImage++;
        }
        #endregion

        #region GetPrintSettings (PrintQueue, string)
        /// <summary>
        /// Method that is used to get the native printing settings.
        /// </summary>
        /// <param name="printQueue">Represents the print queue of the Printer from which we need to get the Native print settings.</param>
        /// <param name="printerName">Represents the name of the Printer from which we need to get the Native print settings.</param>
        #region Try-catch
        private void GetPrintSettings(PrintQueue printQueue, string printerName)
        {
            try
            {
                // The preferred sizes are reloaded from the data layer on every call, replacing
                // any earlier list.
                preferredPaperSizeCollectionFromXML = dataLayer.GetPreferredPaperSize();
                nativePrintSupport.NorthAmericaPaperSizes = dataLayer.GetNorthAmericaPaperSizes();
                // Saved preferences are applied only for a native printer with a queue. Otherwise
                // the environment is loaded without them.
                if (printQueue != null && printerLayer.IsNativePrinter(printerName))
                {
                    this.GetNativePrintSettings(printQueue, preferredPaperSizeCollectionFromXML);
                    SetApplicationPreferences();
                }
                else
                {
                    this.GetNativePrintSettings(printQueue, preferredPaperSizeCollectionFromXML);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Sets the print setting values to corresponding values from registry.
        /// </summary>
        #region SetApplicationPreferences
        /// <summary>
        /// Sets the print setting values to corresponding values from registry.
        /// </summary>
        private void SetApplicationPreferences()
        {
            // Each saved value is applied only if the current printer still offers it. Values the
            // printer lacks keep the printer's defaults.
            if (nativePrintSupport.OrientationCollection.Contains(savedPreferences.PrintOrientation))
            {
                if (savedPreferences.PrintOrientation == PageOrientation.Landscape)
                {
                    nativePrintSupport.IsOrientationLandscape = true;
                }
                else
                {
                    nativePrintSupport.IsOrientationPortrait = true;
                }
            }

            if (nativePrintSupport.DuplexingCollection.Contains(savedPreferences.Duplexing))
            {
                if (savedPreferences.Duplexing == Duplexing.OneSided)
                {
                    nativePrintSupport.IsPrintingSimplex = true;
                }
                else
                {
                    nativePrintSupport.IsPrintingDuplex = true;
                }
            }

            if (nativePrintSupport.InputTrayCollection.Contains(savedPreferences.InputTray))
            {
                nativePrintSupport.SelectedInputBinIndex = nativePrintSupport.InputTrayCollection.IndexOf(savedPreferences.InputTray);
            }

            foreach (PageMediaSize pageMediaSize in nativePrintSupport.PageMediaSizeCollection)
            {
                // Paper sizes are matched by name without regard to case, and the first match
                // wins.
                if (pageMediaSize.PageMediaSizeName.ToString().ToLowerInvariant() == savedPreferences.PaperMediaSize.PageMediaSizeName.ToString().ToLowerInvariant())
                {
                    nativePrintSupport.SelectedPageMediaSizeIndex = nativePrintSupport.PageMediaSizeCollection.IndexOf(pageMediaSize);
                    break;
                }
            }

            if (nativePrintSupport.PageMediaTypeCollection.Contains(savedPreferences.PaperMediaType))
            {
                nativePrintSupport.SelectedPageMediaTypeIndex = nativePrintSupport.PageMediaTypeCollection.IndexOf(savedPreferences.PaperMediaType);
            }

            if (nativePrintSupport.PrintQualityCollection.Contains(savedPreferences.PrintQuality))
            {
                nativePrintSupport.SelectedPrintQualityIndex = nativePrintSupport.PrintQualityCollection.IndexOf(savedPreferences.PrintQuality);
            }

            if (nativePrintSupport.CopiesCollection.Contains(savedPreferences.PrintCopies))
            {
                nativePrintSupport.SelectedCopyCountIndex = nativePrintSupport.CopiesCollection.IndexOf(savedPreferences.PrintCopies);
            }
            // Restored preferences are marked for saving again when the job is printed.
            nativePrintSupport.SaveApplicationPreferences = true;
        }
        #endregion

        #region GetNativePrintSettings(PrintQueue, List<PageMediaSize>)
        /// <summary>
        /// Method that is used to get the native printing settings.
        /// </summary>
        /// <param name="selectedPrintQueue">Parameter that indicates the PrintQueue whose print capabilities needs to be fetched.</param>
        /// <param name="preferredPapersizes">Represents the pagemediasizes that is of the application's preference.</param>
        private void GetNativePrintSettings(PrintQueue selectedPrintQueue, List<PageMediaSize> preferredPapersizes)
        {
            try
            {
                // This replaces the nativePrintSupport reference with the environment for the
                // given queue.
                this.nativePrintSupport = this.printerLayer.GetPrinterEnvironment(selectedPrintQueue, preferredPapersizes);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }
        #endregion
        #region Generate Preview (PageOrientation desiredOrientation)
        /// <summary>
        /// Constructs of print preview content collection based on the content type.
        /// </summary>
        /// <param name="desiredOrientation">Represents the Page Orientation to which the preview content collection needs to be generated.</param>
        #region Try-catch
        private void GeneratePreview(PageOrientation existingOrientation, PageOrientation desiredOrientation)
        {
            try
            {
                string methodName = string.Empty;
                switch (contentType)
                {
                    case PrintContentEnum.Visual:
                        if (desiredOrientation == PageOrientation.Unknown)
                        {
                            // Previews are cached per orientation and built only when that cache
                            // is null. printContentCollection is an out result of generation, so
                            // reusing a cache leaves it as it was after the last build.
                            if (previewContentCollectionAutoOrientation == null)
                            {
                                previewContentCollectionAutoOrientation = new ObservableCollection<PreviewContent>();
                                // The fresh collection assigned above is replaced here by the
                                // generator's result.
                                previewContentCollectionAutoOrientation = previewGenerator.GeneratePrintPreview<Visual>(visualCollection, existingOrientation, desiredOrientation, out printContentCollection);
                            }
                            nativePrintSupport.PreviewImageCollection = previewContentCollectionAutoOrientation;
                        }
                        else if (desiredOrientation == PageOrientation.Portrait)
                        {
                            if (previewContentCollectionPortraitOrientation == null)
                            {
                                previewContentCollectionPortraitOrientation = new ObservableCollection<PreviewContent>();
                                previewContentCollectionPortraitOrientation = previewGenerator.GeneratePrintPreview<Visual>(visualCollection, existingOrientation, desiredOrientation, out printContentCollection);
                            }
                            nativePrintSupport.PreviewImageCollection = previewContentCollectionPortraitOrientation;
                        }
                        else
                        {
                            if (previewContentCollectionLandscapeOrientation == null)
                            {
                                previewContentCollectionLandscapeOrientation = new ObservableCollection<PreviewContent>();
                                previewContentCollectionLandscapeOrientation = previewGenerator.GeneratePrintPreview<Visual>(visualCollection, existingOrientation, desiredOrientation, out printContentCollection);
                            }
                            nativePrintSupport.PreviewImageCollection = previewContentCollectionLandscapeOrientation;
                        }
                        break;

                    case PrintContentEnum.FlowDocument:
                        // Each flow document gets a unique name by appending "another" for every
                        // document, so UpdatePreviewForCurrentOrientation can find a page's
                        // document later.
                        methodName = "flowDocumentNameToIdentify";
                        foreach (FlowDocument flowDocument in flowDocumentCollection)
                        {
                            // An infinite column width lets the document use the full page width
                            // as one column, and a white background keeps the preview and print
                            // background from being transparent.
                            flowDocument.ColumnWidth = double.PositiveInfinity;
                            flowDocument.Background = new SolidColorBrush(Colors.White);
                            flowDocument.Name = methodName;
                            methodName += "another";
                        }
                        if (desiredOrientation == PageOrientation.Unknown)
                        {
                            if (previewContentCollectionAutoOrientation == null)
                            {
                                previewContentCollectionAutoOrientation = new ObservableCollection<PreviewContent>();
                                previewContentCollectionAutoOrientation = previewGenerator.GeneratePrintPreview<FlowDocument>(flowDocumentCollection, existingOrientation, desiredOrientation, out printContentCollection);
                            }
                            nativePrintSupport.PreviewImageCollection = previewContentCollectionAutoOrientation;                    
                        }
                        else if (desiredOrientation == PageOrientation.Portrait)
                        {
                            if (previewContentCollectionPortraitOrientation == null)
                            {
                                previewContentCollectionPortraitOrientation = new ObservableCollection<PreviewContent>();
                                previewContentCollectionPortraitOrientation = previewGenerator.GeneratePrintPreview<FlowDocument>(flowDocumentCollection, existingOrientation, desiredOrientation, out printContentCollection);
                            }
                            nativePrintSupport.PreviewImageCollection = previewContentCollectionPortraitOrientation;                    
                        }
                        else
                        {
                            if (previewContentCollectionLandscapeOrientation == null)
                            {
                                previewContentCollectionLandscapeOrientation = new ObservableCollection<PreviewContent>();
                                previewContentCollectionLandscapeOrientation = previewGenerator.GeneratePrintPreview<FlowDocument>(flowDocumentCollection, existingOrientation, desiredOrientation, out printContentCollection);
                            }
                            nativePrintSupport.PreviewImageCollection = previewContentCollectionLandscapeOrientation;                    
                        }
                        break;

                    case PrintContentEnum.ImageSource:
                        if (desiredOrientation == PageOrientation.Unknown)
                        {
                            if (previewContentCollectionAutoOrientation == null)
                            {
                                previewContentCollectionAutoOrientation = new ObservableCollection<PreviewContent>();
                                previewContentCollectionAutoOrientation = previewGenerator.GeneratePrintPreview<ImageSource>(imageSourceCollection, existingOrientation, desiredOrientation, out printContentCollection);
                            }
                            nativePrintSupport.PreviewImageCollection = previewContentCollectionAutoOrientation;
                        }
                        else if (desiredOrientation == PageOrientation.Portrait)
                        {
                            if (previewContentCollectionPortraitOrientation == null)
                            {
                                previewContentCollectionPortraitOrientation = new ObservableCollection<PreviewContent>();
                                previewContentCollectionPortraitOrientation = previewGenerator.GeneratePrintPreview<ImageSource>(imageSourceCollection, existingOrientation, desiredOrientation, out printContentCollection);
                            }
                            nativePrintSupport.PreviewImageCollection = previewContentCollectionPortraitOrientation;
                        }
                        else
                        {
                            if (previewContentCollectionLandscapeOrientation == null)
                            {
                                previewContentCollectionLandscapeOrientation = new ObservableCollection<PreviewContent>();
                                previewContentCollectionLandscapeOrientation = previewGenerator.GeneratePrintPreview<ImageSource>(imageSourceCollection, existingOrientation, desiredOrientation, out printContentCollection);
                            }
                            nativePrintSupport.PreviewImageCollection = previewContentCollectionLandscapeOrientation;                    
                        }
                        break;

                    case PrintContentEnum.UIElement:
                        if (desiredOrientation == PageOrientation.Unknown)
                        {
                            if (previewContentCollectionAutoOrientation == null)
                            {
                                previewContentCollectionAutoOrientation = new ObservableCollection<PreviewContent>();
                                previewContentCollectionAutoOrientation = previewGenerator.GeneratePrintPreview<UIElement>(uiElementCollection, existingOrientation, desiredOrientation, out printContentCollection);
                            }
                            nativePrintSupport.PreviewImageCollection = previewContentCollectionAutoOrientation;
                        }
                        else if (desiredOrientation == PageOrientation.Portrait)
                        {
                            if (previewContentCollectionPortraitOrientation == null)
                            {
                                previewContentCollectionPortraitOrientation = new ObservableCollection<PreviewContent>();
                                previewContentCollectionPortraitOrientation = previewGenerator.GeneratePrintPreview<UIElement>(uiElementCollection, existingOrientation, desiredOrientation, out printContentCollection);
                            }
                            nativePrintSupport.PreviewImageCollection = previewContentCollectionPortraitOrientation;
                        }
                        else
                        {
                            if (previewContentCollectionLandscapeOrientation == null)
                            {
                                previewContentCollectionLandscapeOrientation = new ObservableCollection<PreviewContent>();
                                previewContentCollectionLandscapeOrientation = previewGenerator.GeneratePrintPreview<UIElement>(uiElementCollection, existingOrientation, desiredOrientation, out printContentCollection);
                            }
                            nativePrintSupport.PreviewImageCollection = previewContentCollectionLandscapeOrientation;                    
                        }
                        break;

                    case PrintContentEnum.Uri:
                        if (desiredOrientation == PageOrientation.Unknown)
                        {
                            if (previewContentCollectionAutoOrientation == null)
                            {
                                previewContentCollectionAutoOrientation = new ObservableCollection<PreviewContent>();
                                previewContentCollectionAutoOrientation = previewGenerator.GeneratePrintPreview<Uri>(uriCollection, existingOrientation, desiredOrientation, out printContentCollection);
                            }
                            // The bound collection is emptied before the Uri previews are
                            // assigned.
                            nativePrintSupport.PreviewImageCollection.Clear();
                            nativePrintSupport.PreviewImageCollection = previewContentCollectionAutoOrientation;
                        }
                        else if (desiredOrientation == PageOrientation.Portrait)
                        {
                            if (previewContentCollectionPortraitOrientation == null)
                            {
                                previewContentCollectionPortraitOrientation = new ObservableCollection<PreviewContent>();
                                previewContentCollectionPortraitOrientation = previewGenerator.GeneratePrintPreview<Uri>(uriCollection, existingOrientation, desiredOrientation, out printContentCollection);
                            }
                            nativePrintSupport.PreviewImageCollection = previewContentCollectionPortraitOrientation;
                        }
                        else
                        {
                            if (previewContentCollectionLandscapeOrientation == null)
                            {
                                previewContentCollectionLandscapeOrientation = new ObservableCollection<PreviewContent>();
                                previewContentCollectionLandscapeOrientation = previewGenerator.GeneratePrintPreview<Uri>(uriCollection, existingOrientation, desiredOrientation, out printContentCollection);
                            }
                            nativePrintSupport.PreviewImageCollection = previewContentCollectionLandscapeOrientation;                    
                        }
                        break;

                    case PrintContentEnum.Unsupported:
                        break;

                    default:
                        // Content types not listed above are rejected. Unsupported is accepted and
                        // produces no previews.
                        throw new PrintJobException(PrintExceptionsEnum.InvalidPrintContent.ToString());
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                // The failure is logged and then rethrown, so callers of SetPrintContents receive
                // it.
                throw ex;
            }
        }
        #endregion
        #endregion

        #region UpdatePreviewForCurrentOrientation
        /// <summary>
        /// Modifies the previewCollection for the current selected preview image selected by the user.
        /// </summary>
        /// <param name="desiredOrientation">Contains the current desired orientation.</param>
        internal void UpdatePreviewForCurrentOrientation(PageOrientation desiredOrientation)
        {
            try
            {
                bool flag = nativePrintSupport.IsOrientationLandscape;
                // The orientation the selected page has now is taken from the print contents, not
                // from the previews. Both lists are indexed by CurrentSelectedPreviewImage, so
                // they must stay aligned.
                PageOrientation currentOrientation = printContentCollection.ElementAt(nativePrintSupport.CurrentSelectedPreviewImage).PrintOrientation;
                List<PrintContent> newPrintContentCollection = new List<PrintContent>();

                PreviewContent previewCollection = new PreviewContent();
                switch (contentType)
                {
                    case PrintContentEnum.Visual:
                        // Only the selected source item is regenerated, and [0] takes its single
                        // preview. This relies on one source item giving exactly one page for
                        // Visual, ImageSource, UIElement and Uri content.
                        List<Visual> visualTempCollection = new List<Visual>() { visualCollection.ElementAt(nativePrintSupport.CurrentSelectedPreviewImage) };
                        previewCollection = previewGenerator.GeneratePrintPreview<Visual>(visualTempCollection, currentOrientation, desiredOrientation, out newPrintContentCollection)[0];
                        break;

                    case PrintContentEnum.FlowDocument:
                        // Flow documents are matched by the Name given to them in GeneratePreview,
                        // which the preview's ParentFlowDocument carries. The first document is
                        // "flowDocumentNameToIdentify", the second
                        // "flowDocumentNameToIdentifyanother", the third
                        // "flowDocumentNameToIdentifyanotheranother". Renaming documents elsewhere
                        // would break this lookup.
                        List<FlowDocument> flowDocumentTempCollection = new List<FlowDocument>((from p in flowDocumentCollection where p.Name == nativePrintSupport.PreviewImageCollection.ElementAt(nativePrintSupport.CurrentSelectedPreviewImage).ParentFlowDocument select p));
                        string flowDocumentName = flowDocumentTempCollection[0].Name;

                        // A flow document can paginate into several pages, so the whole document
                        // is regenerated and may produce a different page count than before.
                        List<PreviewContent> previewTempCollection = new List<PreviewContent>(previewGenerator.GeneratePrintPreview(flowDocumentTempCollection, currentOrientation, desiredOrientation, out newPrintContentCollection));

                        // Every page of the document is replaced as a block at the position of its
                        // first page. For example, pages 2–4 of a document that now yields 2 pages
                        // become 2–3, and later pages shift up by one. The names are compared
                        // case-insensitively.
                        int oldIndex = this.printContentCollection.IndexOf((from PrintContent p in this.printContentCollection where p.ParentFlowDocument.ToUpperInvariant() == flowDocumentName.ToUpperInvariant() select p).First<PrintContent>());
                        this.printContentCollection.RemoveAll((PrintContent p) => p.ParentFlowDocument.ToUpperInvariant() == flowDocumentName.ToUpperInvariant());
                        this.printContentCollection.InsertRange(oldIndex, newPrintContentCollection);

                        List<PreviewContent> previewBuffer = new List<PreviewContent>(nativePrintSupport.PreviewImageCollection);
                        // The preview list gets the same block replacement, so previews and print
                        // contents stay aligned page for page.
                        oldIndex = previewBuffer.IndexOf((from PreviewContent p in previewBuffer where p.ParentFlowDocument.ToUpperInvariant() == flowDocumentName.ToUpperInvariant() select p).First<PreviewContent>());
                        previewBuffer.RemoveAll((PreviewContent p) => p.ParentFlowDocument.ToUpperInvariant() == flowDocumentName.ToUpperInvariant());
                        previewBuffer.InsertRange(oldIndex, previewTempCollection);

                        nativePrintSupport.PreviewImageCollection = new ObservableCollection<PreviewContent>(previewBuffer);
                        // Returns early because the shared single-item replacement below does not
                        // fit a multi-page block.
                        return;

                    case PrintContentEnum.ImageSource:
                        List<ImageSource> imageSourceTempCollection = new List<ImageSource>() { imageSourceCollection.ElementAt(nativePrintSupport.CurrentSelectedPreviewImage) };
                        previewCollection = previewGenerator.GeneratePrintPreview<ImageSource>(imageSourceTempCollection, currentOrientation, desiredOrientation, out newPrintContentCollection)[0];
                        break;

                    case PrintContentEnum.UIElement:
                        List<UIElement> uiElementTempCollection = new List<UIElement>() { uiElementCollection.ElementAt(nativePrintSupport.CurrentSelectedPreviewImage) };
                        previewCollection = previewGenerator.GeneratePrintPreview<UIElement>(uiElementTempCollection, currentOrientation, desiredOrientation, out newPrintContentCollection)[0];
                        break;

                    case PrintContentEnum.Uri:
                        List<Uri> uriTempCollection = new List<Uri>() { uriCollection.ElementAt(nativePrintSupport.CurrentSelectedPreviewImage) };
                        previewCollection = previewGenerator.GeneratePrintPreview<Uri>(uriTempCollection, currentOrientation, desiredOrientation, out newPrintContentCollection)[0];
                        break;

                    case PrintContentEnum.Unsupported:
                        break;
                }

                // Only non-FlowDocument content reaches this point. It assumes one regenerated
                // item stands in for one item at the selected index: the count removed equals the
                // count inserted, so every other entry keeps its position. For Unsupported content
                // nothing is generated, the count is 0, and both calls leave the list unchanged.
                printContentCollection.RemoveRange(nativePrintSupport.CurrentSelectedPreviewImage, newPrintContentCollection.Count);
                printContentCollection.InsertRange(nativePrintSupport.CurrentSelectedPreviewImage, newPrintContentCollection);

                List<PreviewContent> previewContentTemp = new List<PreviewContent>(nativePrintSupport.PreviewImageCollection);
                previewContentTemp.RemoveAt(nativePrintSupport.CurrentSelectedPreviewImage);
                // Swap the single preview at the selected index, then assign a fresh collection so
                // the bound preview list is replaced as a whole.
                previewContentTemp.Insert(nativePrintSupport.CurrentSelectedPreviewImage, previewCollection);
                nativePrintSupport.PreviewImageCollection = new ObservableCollection<PreviewContent>(previewContentTemp);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }
        #endregion

        /// <summary>
        /// Method that invokes the print dialog.
        /// </summary>
        #region Try-catch
        internal void Print()
        {
            try
            {
                // Preferences are saved before printing, so they are stored even if the print call
                // fails.
                if (nativePrintSupport.SaveApplicationPreferences)
                {
                    dataLayer.SaveApplicationPrintPreferences(this.applicationId, this.applicationName);
                }
                
                // Printing happens only when at least one page of content was generated.
                if (printContentCollection != null && printContentCollection.Count > 0)
                {
                    printerLayer.Print(printContentCollection, contentType);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
            finally
            {
                // The main window is restored to Normal after every print attempt, whether it
                // succeeded or failed.
                if (Application.Current.MainWindow.WindowState != WindowState.Normal)
                {
                    Application.Current.MainWindow.WindowState = WindowState.Normal;
                }
            }
        }
        #endregion

        /// <summary>
        /// Method that resets any object references held by the BusinessLayer class and nativePrintSupport class.
        /// </summary>
        #region Try-catch
        internal void Reset()
        {
            try
            {
                flowDocumentCollection = null;
                visualCollection = null;
                uriCollection = null;
                uiElementCollection = null;
                imageSourceCollection = null;
                savedPreferences = null;

                previewContentCollectionAutoOrientation = null;
                previewContentCollectionLandscapeOrientation = null;
                previewContentCollectionPortraitOrientation = null;

                contentType = PrintContentEnum.Unsupported;
                isInErrorState = false;
                // Handlers are removed so the shared PrinterLayer and NativePrintSupport instances
                // stop calling into this object after Reset.
                printerLayer.NotifyPrinterStatus -= new PrinterLayer.NotifyPrinterReadyStatusEventHandler(printerLayer_NotifyPrinterStatus);
                printerLayer.NotifyPrintCompleted -= new PrinterLayer.NotifyPrintCompletedEventHandler(printerLayer_NotifyPrintCompleted);
                nativePrintSupport.PropertyChanged -= new PropertyChangedEventHandler(nativePrintSupport_PropertyChanged);
                printerLayer.NotifySilentPrintingOnXPS -= new PrinterLayer.NotifyOpenPrintEventHandler(printerLayer_NotifyOpenPrint);
                if (nativePrintSupport != null)
                {
                    nativePrintSupport.Reset();
                }

                // A collection is forced to release the preview images that were just dropped.
                System.GC.Collect();
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }
        #endregion

        /// <summary>
        /// Method that validates PageMediaSize supplied by the user with NativePrintSupport.PageMediaSizeCollection.
        /// Appends PreferredPaperSizeCollection with any PageMediaSize that is not a part of NativePrintSupport.PageMediaSizeCollection.
        /// </summary>
        #region SetPageMediaSizeName
        /// <summary>
        /// Method that validates PageMediaSize supplied by the user with NativePrintSupport.PageMediaSizeCollection.
        /// Appends PreferredPaperSizeCollection with any PageMediaSize that is not a part of NativePrintSupport.PageMediaSizeCollection.
        /// </summary>
        private void SetPageMediaSizeName(List<PageMediaSize> preferredPaperSizes)
        {
            if (preferredPaperSizes != null)
            {
                bool flag;
                foreach (PageMediaSize source in preferredPaperSizeCollectionFromXML)
                {
                    flag = false;
                    foreach (PageMediaSize size2 in preferredPaperSizes)
                    {
                        if (((PageMediaSizeName)size2.PageMediaSizeName).ToString().ToUpperInvariant() == ((PageMediaSizeName)source.PageMediaSizeName).ToString().ToUpperInvariant())
                        {
                            flag = true;
                            break;
                        }
                    }
                    if (!flag)
                    {
                        preferredPaperSizeCollectionFromXML.Add(source);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Method that returns saved preferred print settings for a given user.
        /// </summary>
        /// <param name="applicationName">Represents the name of application for which we need the print preferences.</param>
        #region Try-catch
        private PrintingPreferences GetSavedPrintSettings(string applicationName, string applicationId)
        {
            try
            {
                // The data layer takes the id first and the name second, the reverse of this
                // method's parameters.
                return dataLayer.GetApplicationPrintPreferences(applicationId, applicationName);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return null;
            }
        }
        #endregion

        #region SetPrintContents(List<Visual>, List<PageMediaSize>)
        /// <summary>
        /// Sets PrintContents with Visuals objects that is used for printing.
        /// </summary>
        /// <param name="visualCollection">Collection of Visual objects.</param>
        /// <param name="preferredPaperSizes">Collection of PageMediaSize that views the application preference.</param>
        internal void SetPrintContents(List<Visual> visualCollection, List<PageMediaSize> preferredPaperSizes)
        {
            // Once a printer status report has set the error state, no content is accepted until
            // Reset clears this flag.
            if (isInErrorState)
            {
                return;
            }
            if (preferredPaperSizes != null)
            {
                // A copy is kept, so later changes to the caller's list do not affect the sizes
                // that are stored.
                preferredPaperSizeCollectionFromApplication = new List<PageMediaSize>(preferredPaperSizes);
                this.AppendApplicationPreferredPaperSizes();
            }
            contentType = PrintContentEnum.Visual;
            this.visualCollection = visualCollection;
            // Unknown for both orientations means automatic orientation. The automatic preview
            // cache is used.
            PageOrientation existingOrientation = PageOrientation.Unknown;
            PageOrientation desiredOrientation = PageOrientation.Unknown;
            GeneratePreview(existingOrientation, desiredOrientation);
        }
        #endregion

        #region SetPrintContents(List<Uri>, List<PageMediaSize>)
        /// <summary>
        /// Sets PrintContents with Uri objects that is used for printing.
        /// </summary>
        /// <param name="uriCollection">Collection of Uri objects.</param>
        /// <param name="preferredPaperSizes">Collection of PageMediaSize that views the application preference.</param>
        internal void SetPrintContents(List<Uri> uriCollection, List<PageMediaSize> preferredPaperSizes)
        {
            if (isInErrorState)
            {
                return;
            }
            if (preferredPaperSizes != null)
            {
                preferredPaperSizeCollectionFromApplication = new List<PageMediaSize>(preferredPaperSizes);
                AppendApplicationPreferredPaperSizes();
            }
            contentType = PrintContentEnum.Uri;
            this.uriCollection = uriCollection;
            PageOrientation existingOrientation = PageOrientation.Unknown;
            PageOrientation desiredOrientation = PageOrientation.Unknown;
            GeneratePreview(existingOrientation, desiredOrientation);
        }
        #endregion

        #region SetPrintContents(List<UIElement>, List<PageMediaSize>)
        /// <summary>
        /// Sets PrintContents with UIElement objects that is used for printing.
        /// </summary>
        /// <param name="uiElementCollection">Collection of UIElement objects.</param>
        /// <param name="preferredPaperSizes">Collection of PageMediaSize that views the application preference.</param>
        internal void SetPrintContents(List<UIElement> uiElementCollection, List<PageMediaSize> preferredPaperSizes)
        {
            if (isInErrorState)
            {
                return;
            }
            if (preferredPaperSizes != null)
            {
                preferredPaperSizeCollectionFromApplication = new List<PageMediaSize>(preferredPaperSizes);
                AppendApplicationPreferredPaperSizes();
            }
            contentType = PrintContentEnum.UIElement;
            this.uiElementCollection = uiElementCollection;
            PageOrientation existingOrientation = PageOrientation.Unknown;
            PageOrientation desiredOrientation = PageOrientation.Unknown;
            GeneratePreview(existingOrientation, desiredOrientation);
        }
        #endregion

        #region SetPrintContents(List<FlowDocument>, List<PageMediaSize>)
        /// <summary>
        /// Sets PrintContents with FlowDocument objects that is used for printing.
        /// </summary>
        /// <param name="flowDocumentCollection">Collection of FlowDocument objects.</param>
        /// <param name="preferredPaperSizes">Collection of PageMediaSize that views the application preference.</param>
        internal void SetPrintContents(List<FlowDocument> flowDocumentCollection, List<PageMediaSize> preferredPaperSizes)
        {
            if (isInErrorState)
            {
                return;
            }
            if (preferredPaperSizes != null)
            {
                preferredPaperSizeCollectionFromApplication = new List<PageMediaSize>(preferredPaperSizes);
                this.AppendApplicationPreferredPaperSizes();
            }
            contentType = PrintContentEnum.FlowDocument;
            this.flowDocumentCollection = flowDocumentCollection;
            PageOrientation existingOrientation = PageOrientation.Unknown;
            PageOrientation desiredOrientation = PageOrientation.Unknown;
            GeneratePreview(existingOrientation, desiredOrientation);
        }
        #endregion

        #region SetPrintContents(List<ImageSource>, List<PageMediaSize>)
        /// <summary>
        /// Sets PrintContents with ImageSource objects that is used for printing.
        /// </summary>
        /// <param name="imageSourceCollection">Collection of ImageSource objects.</param>
        /// <param name="preferredPaperSizes">Collection of PageMediaSize that views the application preference.</param>
        internal void SetPrintContents(List<ImageSource> imageSourceCollection, List<PageMediaSize> preferredPaperSizes)
        {
            if (isInErrorState)
            {
                return;
            }
            if (preferredPaperSizes != null)
            {
                preferredPaperSizeCollectionFromApplication = new List<PageMediaSize>(preferredPaperSizes);
                AppendApplicationPreferredPaperSizes();
            }
            contentType = PrintContentEnum.ImageSource;
            this.imageSourceCollection = imageSourceCollection;
            PageOrientation existingOrientation = PageOrientation.Unknown;
            PageOrientation desiredOrientation = PageOrientation.Unknown;
            GeneratePreview(existingOrientation, desiredOrientation);
        }
        #endregion
        #endregion
        #region Private Methods
        #region EventHandler
        private void nativePrintSupport_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                switch (e.PropertyName)
                {
                    case "SelectedPrinterIndex":
                        // ElementAtOrDefault yields null for an index outside the printer list,
                        // and the print settings are then requested with a null queue.
                        PrintQueue printerName = ((NativePrintSupport)sender).NativePrintersCollection.ElementAtOrDefault<PrintQueue>(((NativePrintSupport)sender).SelectedPrinterIndex);
                        GetNativePrintSettings(printerName, preferredPaperSizeCollectionFromXML);
                        break;

                    case "SelectedPageMediaSizeIndex":
                        PageMediaSize pageMediaSize = ((NativePrintSupport)sender).PageMediaSizeCollection.ElementAtOrDefault<PageMediaSize>(((NativePrintSupport)sender).SelectedPageMediaSizeIndex);
                        // The size name shown to the user is derived from the North America size
                        // list as well as the selected size.
                        nativePrintSupport.SelectedPageMediaSize = pageMediaSize;
                        nativePrintSupport.SelectedPageMediaSizeName = Conversion.ConvertToPageMediaSizeString(pageMediaSize, new List<PageMediaSize>(nativePrintSupport.NorthAmericaPaperSizes));
                        // The pages are laid out on the paper, so a new size rebuilds them too.
                        goto case "IsOrientationLandscape";
                    case "IsOrientationLandscape":
                    case "IsOrientationPortrait":
                    case "IsPrintingSimplex":
                    case "IsPrintingDuplex":
                        // Printing options affect the layout, so all three cached orientation
                        // previews are dropped. This forces the GeneratePreview call below to
                        // rebuild them instead of reusing stale ones.
                        previewContentCollectionAutoOrientation = null;
                        previewContentCollectionLandscapeOrientation = null;
                        previewContentCollectionPortraitOrientation = null;

                        // A snapshot of the current previews goes to the generator together with
                        // shallRetainPreferredOrientations. This lets pages keep the orientations
                        // already chosen for them during the rebuild.
                        previewGenerator.previewContentCollectionForImageOrientation = new List<PreviewContent>(nativePrintSupport.PreviewImageCollection);
                        previewGenerator.shallRetainPreferredOrientations = true;

                        System.GC.Collect();
                        GeneratePreview(PageOrientation.Unknown, PageOrientation.Unknown);

                        // The snapshot and the flag are cleared straight after the rebuild, so
                        // later calls to the generator start without retained orientations.
                        previewGenerator.previewContentCollectionForImageOrientation.Clear();
                        previewGenerator.shallRetainPreferredOrientations = false;
                        // Application paper sizes are inserted again after the rebuild, so they
                        // stay in the current PageMediaSizeCollection.
                        AppendApplicationPreferredPaperSizes();
                        break;
                }
            }
            catch (Exception exception)
            {
                ExceptionLogger.AppendToLog(exception);
            }
        }
        #endregion

        private void AppendApplicationPreferredPaperSizes()
        {
            bool flag = false;
            foreach (PageMediaSize mediaSize in this.preferredPaperSizeCollectionFromApplication)
            {
                // Sizes with neither a positive height nor a positive width are ignored.
                if ((mediaSize.Height > 0.0) || (mediaSize.Width > 0.0))
                {
                    flag = false;
                    foreach (PageMediaSize size2 in this.nativePrintSupport.PageMediaSizeCollection)
                    {
                        // A size is added only if no size of the same name, compared without
                        // regard to case, is already offered. This means repeated calls do not
                        // create duplicates.
                        if (size2.PageMediaSizeName.ToString().ToUpperInvariant() == mediaSize.PageMediaSizeName.ToString().ToUpperInvariant())
                        {
                            flag = true;
                            break;
                        }
                    }
                    if (!flag)
                    {
                        // Each new size is inserted at the front, so application sizes come first
                        // in reverse order. For example, given A then B, the list starts B, A.
                        this.nativePrintSupport.PageMediaSizeCollection.Insert(0, mediaSize);
                    }
                }
            }
        }
        #endregion
    }
}
