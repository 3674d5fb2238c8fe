using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Printing;
using System.Windows;
using MivoNo.UserControls.WPF.Print.BusinessObjects;

namespace MivoNo.UserControls.WPF.Print.Classes
{
    /// <summary>
    /// Holds the printing environment the print engine's UI is databound to: the printers, the
    /// capabilities of the selected printer, the user's selections and the page previews.
    /// One shared instance; PrinterLayer fills it and BusinessLayer listens to its changes.
    /// </summary>
    internal class NativePrintSupport : INotifyPropertyChanged
    {
        private static NativePrintSupport instance = new NativePrintSupport();

        /// <summary>
        /// While PrinterLayer refills the environment, no change is reported; it reports once at the end.
        /// </summary>
        private bool isRefilling;

        private int selectedPrinterIndex = -1;
        private int selectedPageMediaSizeIndex = -1;
        private int selectedInputBinIndex = -1;
        private int selectedPageMediaTypeIndex = -1;
        private int selectedPrintQualityIndex = -1;
        private int selectedCopyCountIndex = -1;
        private int currentSelectedPreviewImage;
        private bool isOrientationLandscape;
        private bool isOrientationPortrait = true;
        private bool isPrintingSimplex = true;
        private bool isPrintingDuplex;
        private bool saveApplicationPreferences;
        private PageMediaSize selectedPageMediaSize;
        private string selectedPageMediaSizeName = string.Empty;
        private Visibility previousButtonVisibility = Visibility.Collapsed;
        private ObservableCollection<PreviewContent> previewImageCollection = new ObservableCollection<PreviewContent>();

        private NativePrintSupport() { }

        /// <summary>
        /// Gets the shared NativePrintSupport.
        /// </summary>
        internal static NativePrintSupport Instance
        {
            get { return instance; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region Collections
        public ObservableCollection<PrintQueue> NativePrintersCollection { get; } = new ObservableCollection<PrintQueue>();
        public ObservableCollection<PageOrientation> OrientationCollection { get; } = new ObservableCollection<PageOrientation>();
        public ObservableCollection<Duplexing> DuplexingCollection { get; } = new ObservableCollection<Duplexing>();
        public ObservableCollection<InputBin> InputTrayCollection { get; } = new ObservableCollection<InputBin>();
        public ObservableCollection<PageMediaSize> PageMediaSizeCollection { get; } = new ObservableCollection<PageMediaSize>();
        public ObservableCollection<PageMediaType> PageMediaTypeCollection { get; } = new ObservableCollection<PageMediaType>();
        public ObservableCollection<OutputQuality> PrintQualityCollection { get; } = new ObservableCollection<OutputQuality>();
        public ObservableCollection<int> CopiesCollection { get; } = new ObservableCollection<int>();

        /// <summary>
        /// Paper sizes shown in inches even in metric regions.
        /// </summary>
        public List<PageMediaSize> NorthAmericaPaperSizes { get; set; } = new List<PageMediaSize>();

        /// <summary>
        /// Origin margins of the selected printer's imageable area.
        /// </summary>
        public PageImageableArea PageImageableArea { get; set; }

        public ObservableCollection<PreviewContent> PreviewImageCollection
        {
            get { return previewImageCollection; }
            set
            {
                previewImageCollection = value;
                OnPropertyChanged("PreviewImageCollection");
                // The shown page is kept, or moved back to the first page when the new list is shorter.
                CurrentSelectedPreviewImage = currentSelectedPreviewImage;
            }
        }
        #endregion

        #region Selections
        public int SelectedPrinterIndex
        {
            get { return selectedPrinterIndex; }
            set { if (selectedPrinterIndex != value) { selectedPrinterIndex = value; OnPropertyChanged("SelectedPrinterIndex"); } }
        }

        public int SelectedPageMediaSizeIndex
        {
            get { return selectedPageMediaSizeIndex; }
            set { if (selectedPageMediaSizeIndex != value) { selectedPageMediaSizeIndex = value; OnPropertyChanged("SelectedPageMediaSizeIndex"); } }
        }

        public int SelectedInputBinIndex
        {
            get { return selectedInputBinIndex; }
            set { selectedInputBinIndex = value; OnPropertyChanged("SelectedInputBinIndex"); }
        }

        public int SelectedPageMediaTypeIndex
        {
            get { return selectedPageMediaTypeIndex; }
            set { selectedPageMediaTypeIndex = value; OnPropertyChanged("SelectedPageMediaTypeIndex"); }
        }

        public int SelectedPrintQualityIndex
        {
            get { return selectedPrintQualityIndex; }
            set { selectedPrintQualityIndex = value; OnPropertyChanged("SelectedPrintQualityIndex"); }
        }

        public int SelectedCopyCountIndex
        {
            get { return selectedCopyCountIndex; }
            set { selectedCopyCountIndex = value; OnPropertyChanged("SelectedCopyCountIndex"); }
        }

        /// <summary>
        /// The number of copies chosen in CopiesCollection, 0 when none is chosen.
        /// </summary>
        public int CopiesToBePrinted
        {
            get { return CopiesCollection.ElementAtOrDefault(selectedCopyCountIndex); }
        }

        /// <summary>
        /// Index of the page shown in the preview. Stepping past either end cycles to the other end.
        /// </summary>
        public int CurrentSelectedPreviewImage
        {
            get { return currentSelectedPreviewImage; }
            set
            {
                int count = previewImageCollection == null ? 0 : previewImageCollection.Count;
                currentSelectedPreviewImage = count == 0 ? 0 : (value < 0 ? count - 1 : (value >= count ? 0 : value));
                OnPropertyChanged("CurrentSelectedPreviewImage");
            }
        }

        /// <summary>
        /// Landscape and portrait exclude each other; only the property set is reported.
        /// </summary>
        public bool IsOrientationLandscape
        {
            get { return isOrientationLandscape; }
            set { if (isOrientationLandscape != value) { isOrientationLandscape = value; isOrientationPortrait = !value; OnPropertyChanged("IsOrientationLandscape"); } }
        }

        public bool IsOrientationPortrait
        {
            get { return isOrientationPortrait; }
            set { if (isOrientationPortrait != value) { isOrientationPortrait = value; isOrientationLandscape = !value; OnPropertyChanged("IsOrientationPortrait"); } }
        }

        /// <summary>
        /// One-sided and two-sided printing exclude each other; only the property set is reported.
        /// </summary>
        public bool IsPrintingSimplex
        {
            get { return isPrintingSimplex; }
            set { if (isPrintingSimplex != value) { isPrintingSimplex = value; isPrintingDuplex = !value; OnPropertyChanged("IsPrintingSimplex"); } }
        }

        public bool IsPrintingDuplex
        {
            get { return isPrintingDuplex; }
            set { if (isPrintingDuplex != value) { isPrintingDuplex = value; isPrintingSimplex = !value; OnPropertyChanged("IsPrintingDuplex"); } }
        }

        /// <summary>
        /// When true, the choices are saved for the application when it prints.
        /// </summary>
        public bool SaveApplicationPreferences
        {
            get { return saveApplicationPreferences; }
            set { saveApplicationPreferences = value; OnPropertyChanged("SaveApplicationPreferences"); }
        }

        public PageMediaSize SelectedPageMediaSize
        {
            get { return selectedPageMediaSize; }
            set { selectedPageMediaSize = value; OnPropertyChanged("SelectedPageMediaSize"); }
        }

        /// <summary>
        /// The dimensions of the selected paper size, in millimetres or inches.
        /// </summary>
        public string SelectedPageMediaSizeName
        {
            get { return selectedPageMediaSizeName; }
            set { selectedPageMediaSizeName = value; OnPropertyChanged("SelectedPageMediaSizeName"); }
        }

        public Visibility PreviousButtonVisibility
        {
            get { return previousButtonVisibility; }
            set { previousButtonVisibility = value; OnPropertyChanged("PreviousButtonVisibility"); }
        }
        #endregion

        /// <summary>
        /// Starts a refill of the environment: changes are not reported until EndRefill.
        /// </summary>
        internal void BeginRefill()
        {
            isRefilling = true;
        }

        /// <summary>
        /// Ends a refill: every binding is refreshed, then the paper size selection is reported so the
        /// listeners recompute the selected size and the previews. The printer selection is not
        /// reported, because a printer change is what starts a refill; the paper size is
        /// reported only when there is one.
        /// </summary>
        internal void EndRefill()
        {
            isRefilling = false;
            OnPropertyChanged(string.Empty);
            if (selectedPageMediaSize != null)
            {
                OnPropertyChanged("SelectedPageMediaSizeIndex");
            }
        }

        /// <summary>
        /// Sets a selection without reporting it (used while refilling).
        /// </summary>
        internal void SetSelections(int printer, int pageMediaSize, int inputBin, int pageMediaType, int printQuality, int copyCount, bool landscape, bool duplex)
        {
            selectedPrinterIndex = printer;
            selectedPageMediaSizeIndex = pageMediaSize;
            selectedInputBinIndex = inputBin;
            selectedPageMediaTypeIndex = pageMediaType;
            selectedPrintQualityIndex = printQuality;
            selectedCopyCountIndex = copyCount;
            isOrientationLandscape = landscape;
            isOrientationPortrait = !landscape;
            isPrintingDuplex = duplex;
            isPrintingSimplex = !duplex;
            selectedPageMediaSize = PageMediaSizeCollection.ElementAtOrDefault(pageMediaSize);
        }

        /// <summary>
        /// Drops the capabilities of the printer (all but the printer list), before a refill.
        /// </summary>
        internal void ClearCapabilities()
        {
            OrientationCollection.Clear();
            DuplexingCollection.Clear();
            InputTrayCollection.Clear();
            PageMediaSizeCollection.Clear();
            PageMediaTypeCollection.Clear();
            PrintQualityCollection.Clear();
            CopiesCollection.Clear();
            PageImageableArea = null;
        }

        /// <summary>
        /// Drops the printers, capabilities, selections and previews, so the next print starts afresh.
        /// </summary>
        internal void Reset()
        {
            BeginRefill();
            NativePrintersCollection.Clear();
            ClearCapabilities();
            SetSelections(-1, -1, -1, -1, -1, -1, false, false);
            currentSelectedPreviewImage = 0;
            saveApplicationPreferences = false;
            selectedPageMediaSizeName = string.Empty;
            previewImageCollection = new ObservableCollection<PreviewContent>();
            isRefilling = false;
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (!isRefilling && PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
