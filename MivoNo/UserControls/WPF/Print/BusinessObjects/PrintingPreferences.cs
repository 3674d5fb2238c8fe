using System.Printing;

namespace MivoNo.UserControls.WPF.Print.BusinessObjects
{
    /// <summary>
    /// Holds the user's chosen print settings. It performs no validation, so it does not check that
    /// the values are supported by Printer.
    /// </summary>
    internal class PrintingPreferences
    {
        #region Public Properties

        /// <summary>
        /// the name of the printer the user is about to print on
        /// </summary>
        private PrintQueue _printer;
        public PrintQueue Printer
        {
            get { return _printer; }
            set { _printer = value; }
        }

        /// <summary>
        /// the input tray where printer is using for printing
        /// </summary>
        private InputBin _inputTray;
        public InputBin InputTray
        {
            get { return _inputTray; }
            set { _inputTray = value; }
        }

        /// <summary>
        /// duplex printing preference
        /// </summary>
        private Duplexing _duplexing;
        public Duplexing Duplexing
        {
            get { return _duplexing; }
            set { _duplexing = value; }
        }

        /// <summary>
        /// print quality preference
        /// </summary>
        private OutputQuality _printQuality;
        public OutputQuality PrintQuality
        {
            get { return _printQuality; }
            set { _printQuality = value; }
        }

        /// <summary>
        /// print orientation preference
        /// </summary>
        private PageOrientation _printOrientation;
        public PageOrientation PrintOrientation
        {
            get { return _printOrientation; }
            set { _printOrientation = value; }
        }

        /// <summary>
        /// paper size preference
        /// </summary>
        private PageMediaSize _paperSize;
        public PageMediaSize PaperMediaSize
        {
            get { return _paperSize; }
            set { _paperSize = value; }
        }

        /// <summary>
        /// paper type preference
        /// </summary>
        private PageMediaType _paperType;
        public PageMediaType PaperMediaType
        {
            get { return _paperType; }
            set { _paperType = value; }
        }

        /// <summary>
        /// print copies preference
        /// </summary>
        private int _printCopies;
        /// <summary>
        /// Not checked against zero, negative values or the printer's maximum number of copies.
        /// </summary>
        public int PrintCopies
        {
            get { return _printCopies; }
            set { _printCopies = value; }
        }        

        #endregion Public Properties

    }
}
