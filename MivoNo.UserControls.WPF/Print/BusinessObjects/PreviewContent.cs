using System;
using System.Windows.Documents;
using System.Windows.Controls;

namespace MivoNo.UserControls.WPF.Print.BusinessObjects
{
    /// <summary>
    /// Is a ListBoxItem sub-class
    /// Holds the visual to be rendered in WPF print preview control
    /// Holds the container:
    /// a. either the URI of the container file; OR
    /// b. the FlowDocument print content where it was derived.
    /// </summary>
    class PreviewContent : ListBoxItem
    {
        private bool _isLandscape;

        /// <summary>
        /// Defaults to an empty string, so it is only null if null is set.
        /// </summary>
        public String ParentFlowDocument
        {
            get { return parentFlowDocument; }
            set { parentFlowDocument = value; }
        }


        #region variables
        private string parentFlowDocument = String.Empty;

        #endregion

        #region constructor

        internal PreviewContent()
            : base()
        {
            _isLandscape = false;
        }

        #endregion

        /// <summary>
        /// Starts false, and only this setter changes it.
        /// </summary>
        internal bool IsLandscape
        {
            get { return _isLandscape; }

            set { _isLandscape = value; }
        }
    }
}
