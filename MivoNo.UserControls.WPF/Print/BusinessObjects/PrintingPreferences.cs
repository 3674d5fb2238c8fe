/*
 * Holds one set of print settings as plain read/write properties over System.Printing types:
 * target queue, input bin, duplexing, output quality, orientation, media size, media type and copy
 * count. Nothing is validated or derived, so values pass through exactly as assigned. Until they
 * are set, the enum settings hold their zero member and the queue and media size hold null.
 */
using System.Printing;

namespace MivoNo.UserControls.WPF.Print.BusinessObjects
{
    /// <summary>
    /// This class defines the printing preferences
    /// </summary>
    internal class PrintingPreferences
    {
        /// <summary>
        /// Other settings are not checked against what this queue supports; that is left to whoever
        /// fills or reads the object.
        /// </summary>
        private PrintQueue _printer;
        private InputBin _inputTray;
        private Duplexing _duplexing;
        private OutputQuality _printQuality;
        private PageOrientation _printOrientation;
        /// <summary>
        /// Exposed as PaperMediaSize; null until assigned.
        /// </summary>
        private PageMediaSize _paperSize;
        private PageMediaType _paperType;
        /// <summary>
        /// Not range-checked, so zero or negative counts are stored as given.
        /// </summary>
        private int _printCopies;

        #region Properties

        public PrintQueue Printer
        {
            get
            {
                return _printer;
            }
            set
            {
                _printer = value;
            }
        }

        public InputBin InputTray
        {
            get
            {
                return _inputTray;
            }
            set
            {
                _inputTray = value;
            }
        }

        public Duplexing Duplexing
        {
            get
            {
                return _duplexing;
            }
            set
            {
                _duplexing = value;
            }
        }

        public OutputQuality PrintQuality
        {
            get
            {
                return _printQuality;
            }
            set
            {
                _printQuality = value;
            }
        }

        public PageOrientation PrintOrientation
        {
            get
            {
                return _printOrientation;
            }
            set
            {
                _printOrientation = value;
            }
        }

        public PageMediaSize PaperMediaSize
        {
            get
            {
                return _paperSize;
            }
            set
            {
                _paperSize = value;
            }
        }

        public PageMediaType PaperMediaType
        {
            get
            {
                return _paperType;
            }
            set
            {
                _paperType = value;
            }
        }

        public int PrintCopies
        {
            get
            {
                return _printCopies;
            }
            set
            {
                _printCopies = value;
            }
        }
        #endregion
    }
}
