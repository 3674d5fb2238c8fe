using System;

namespace MivoNo.UserControls.WPF.Print.BusinessObjects
{
    /// <summary>
    /// This class is used to define a POCO entity responsible for the persistance of print procedure 
    /// </summary>
    internal class PrintingPreferencesData : IEquatable<PrintingPreferencesData>
    {
        /// <summary>
        /// The name of application which used SmartPrintElement control for printing
        /// </summary>
        private string _applicationName;

        /// <summary>
        /// The unique id of application which used SmartPrintElement control for printing
        /// </summary>
        private string _applicationId;

        /// <summary>
        /// The name of printer which was used as printing device
        /// </summary>
        private string _printer;

        /// <summary>
        /// The orientation of printed page
        /// </summary>
        private string _printOrientation;

        /// <summary>
        /// The size of page
        /// </summary>
        private string _paperSize;

        /// <summary>
        /// The source of paper
        /// </summary>
        private string _paperSource;

        /// <summary>
        /// The quality of printing
        /// </summary>
        private string _quality;

        /// <summary>
        /// The type of paper 
        /// </summary>
        private string _paperType;

        /// <summary>
        /// The post print modification
        /// </summary>
        private string _finishing;

        /// <summary>
        /// The amount of printed pages
        /// </summary>
        private string _printCopies;

        #region Properties
        /// <summary>
        /// Gets or sets the name of application which used SmartPrintElement control for printing
        /// </summary>
        public string ApplicationName
        {
            get { return _applicationName; }
            set { _applicationName = value; }
        }

        /// <summary>
        /// Gets or sets the unique id of application which used SmartPrintElement control for printing
        /// </summary>
        public string ApplicationId
        {
            get { return _applicationId; }
            set { _applicationId = value; }
        }

        /// <summary>
        /// Gets or sets the name of printer which was used as printing device
        /// </summary>
        public string Printer
        {
            get { return _printer; }
            set { _printer = value; }
        }

        /// <summary>
        /// Gets or sets the orientation of printed page
        /// </summary>
        public string Orientation
        {
            get { return _printOrientation; }
            set { _printOrientation = value; }
        }

        /// <summary>
        /// Gets or sets the size of page
        /// </summary>
        public string PaperMediaSize
        {
            get { return _paperSize; }
            set { _paperSize = value; }
        }

        /// <summary>
        /// Gets or sets the source of paper
        /// </summary>
        public string PaperSource
        {
            get { return _paperSource; }
            set { _paperSource = value; }
        }

        /// <summary>
        /// Gets or sets the quality of printing
        /// </summary>
        public string PrintQuality
        {
            get { return _quality; }
            set { _quality = value; }
        }

        /// <summary>
        /// Gets or sets the type of paper 
        /// </summary>
        public string PaperType
        {
            get { return _paperType; }
            set { _paperType = value; }
        }

        /// <summary>
        /// Gets or sets the post print modification
        /// </summary>
        public string Finishing
        {
            get { return _finishing; }
            set { _finishing = value; }
        }

        /// <summary>
        /// Gets or sets the amount of printed pages
        /// </summary>
        public string PrintCopies
        {
            get { return _printCopies; }
            set { _printCopies = value; }
        }
        #endregion

        #region IEquatable Members
        /// <summary>
        /// Compares the values of the two objects
        /// </summary>
        /// <param name="other">The instance of the object used as comparing value</param>
        /// <returns>the result of the checking of equality of two objects</returns>
        public bool Equals(PrintingPreferencesData other)
        {
            // Null is never equal.
            if (other == null)
            {
                return false;
            }
            // All ten fields are compared with ordinal, case-sensitive matching. Two null fields
            // count as equal, while null and empty do not.
            return string.Equals(_applicationName, other._applicationName)
                && string.Equals(_applicationId, other._applicationId)
                && string.Equals(_printer, other._printer)
                && string.Equals(_printOrientation, other._printOrientation)
                && string.Equals(_paperSize, other._paperSize)
                && string.Equals(_paperSource, other._paperSource)
                && string.Equals(_quality, other._quality)
                && string.Equals(_paperType, other._paperType)
                && string.Equals(_finishing, other._finishing)
                && string.Equals(_printCopies, other._printCopies);
        }
        #endregion

    }
}
