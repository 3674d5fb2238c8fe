using System;
using System.Collections.Generic;
using System.Globalization;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using MivoNo.UserControls.WPF.Print.Classes;
using MivoNo.UserControls.WPF.PrintUserControl.Classes;

namespace MivoNo.UserControls.WPF.Print
{
    /// <summary>
    /// The print engine's view: previews the pages, lets the user choose the printer and its settings,
    /// and prints. The application adds it to its window, hands it the content with SetPrintContent,
    /// calls Show, and removes it (after Close) when one of its events says the user is done.
    /// </summary>
    public partial class PrintUserControl : UserControl
    {
        #region Routed Events
        public static readonly RoutedEvent PreviousButtonClickedEvent =
            EventManager.RegisterRoutedEvent("PreviousButtonClicked", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(PrintUserControl));
        public static readonly RoutedEvent ApplicationPrintingCancelledEvent =
            EventManager.RegisterRoutedEvent("ApplicationPrintingCancelled", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(PrintUserControl));
        public static readonly RoutedEvent ApplicationPrintingCompletedEvent =
            EventManager.RegisterRoutedEvent("ApplicationPrintingCompleted", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(PrintUserControl));
        /// <summary>
        /// OriginalSource is the file URL of the XPS document written instead of a printout.
        /// </summary>
        public static readonly RoutedEvent ApplicationLaunchXPSDocEvent =
            EventManager.RegisterRoutedEvent("ApplicationLaunchXPSDoc", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(PrintUserControl));

        /// <summary>
        /// Raised when the Previous button (shown only when asked for in the constructor) is clicked.
        /// </summary>
        public event RoutedEventHandler PreviousButtonClicked
        {
            add { AddHandler(PreviousButtonClickedEvent, value); }
            remove { RemoveHandler(PreviousButtonClickedEvent, value); }
        }

        public event RoutedEventHandler ApplicationPrintingCancelled
        {
            add { AddHandler(ApplicationPrintingCancelledEvent, value); }
            remove { RemoveHandler(ApplicationPrintingCancelledEvent, value); }
        }

        public event RoutedEventHandler ApplicationPrintingCompleted
        {
            add { AddHandler(ApplicationPrintingCompletedEvent, value); }
            remove { RemoveHandler(ApplicationPrintingCompletedEvent, value); }
        }

        public event RoutedEventHandler ApplicationLaunchXPSDoc
        {
            add { AddHandler(ApplicationLaunchXPSDocEvent, value); }
            remove { RemoveHandler(ApplicationLaunchXPSDocEvent, value); }
        }
        #endregion Routed Events

        /// <summary>
        /// The string dictionary is merged into the application once.
        /// </summary>
        private static bool stringsLoaded;

        private BusinessLayer businessLayer;

        #region Constructor
        /// <summary>
        /// Loads the strings for the culture and the printing environment, with the preferences saved
        /// for this application (by id and name). The control stays hidden until Show.
        /// </summary>
        public PrintUserControl(CultureInfo culture, string applicationName, string applicationId, Visibility previousButtonVisibility)
        {
            if (!stringsLoaded)
            {
                StringResourceLoader.LoadStringDictionaries(culture);
                stringsLoaded = true;
            }
            InitializeComponent();
            this.Visibility = Visibility.Collapsed;

            businessLayer = new BusinessLayer();
            businessLayer.ApplicationName = applicationName;
            businessLayer.ApplicationId = applicationId;
            businessLayer.ShowMessageBoxForMessage += new BusinessLayer.ShowMessageBoxMessageEventHandler(ucMessageBox.Show);
            businessLayer.NotifyPrintCompleted += new BusinessLayer.NotifyPrintCompletedEventHandler(businessLayer_NotifyPrintCompleted);
            businessLayer.NotifyOpenPrint += new BusinessLayer.NotifyOpenPrintEventHandler(businessLayer_NotifyOpenPrint);
            businessLayer.InstantiatePrintSupport(previousButtonVisibility);
            this.DataContext = businessLayer.nativePrintSupport;
        }
        #endregion Constructor

        #region Methods
        /// <summary>
        /// Sets visuals (for example laid-out pages) as the content, one page each, with the paper sizes the application prefers.
        /// </summary>
        public void SetPrintContent(List<Visual> visualCollection, List<PageMediaSize> preferredPaperSizes)
        {
            businessLayer.SetPrintContents(visualCollection, preferredPaperSizes);
        }

        /// <summary>
        /// Sets image files as the content, one page each.
        /// </summary>
        public void SetPrintContent(List<Uri> uriCollection, List<PageMediaSize> preferredPaperSizes)
        {
            businessLayer.SetPrintContents(uriCollection, preferredPaperSizes);
        }

        /// <summary>
        /// Sets one image (for example a rendered bitmap) as the content.
        /// </summary>
        public void SetPrintContent(ImageSource imageSource, List<PageMediaSize> preferredPaperSizes)
        {
            businessLayer.SetPrintContents(new List<ImageSource>() { imageSource }, preferredPaperSizes);
        }

        public void Show()
        {
            this.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Hides the control and lets go of the content and the printing environment.
        /// </summary>
        public void Close()
        {
            CloseAnimation();
            this.Visibility = Visibility.Collapsed;
            this.DataContext = null;
            businessLayer.Reset();
        }

        /// <summary>
        /// Stops and hides the wait animation.
        /// </summary>
        public void CloseAnimation()
        {
            ((Storyboard)FindResource("sbWait")).Stop(this);
            grdWait.Visibility = Visibility.Collapsed;
        }
        #endregion Methods

        #region EventHandlers
        private void businessLayer_NotifyPrintCompleted()
        {
            RaiseEvent(new RoutedEventArgs(ApplicationPrintingCompletedEvent, this));
        }

        private void businessLayer_NotifyOpenPrint(string savedLocation)
        {
            RaiseEvent(new RoutedEventArgs(ApplicationLaunchXPSDocEvent, savedLocation));
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            grdWait.Visibility = Visibility.Visible;
            ((Storyboard)FindResource("sbWait")).Begin(this, true);
            // Printing starts once the wait animation has been drawn.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate
            {
                businessLayer.Print();
                CloseAnimation();
            }));
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(ApplicationPrintingCancelledEvent, this));
        }

        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(PreviousButtonClickedEvent, this));
        }

        private void btnPreviousPage_Click(object sender, RoutedEventArgs e)
        {
            businessLayer.MoveToPreviousImagePreview();
            lstPreview.ScrollIntoView(lstPreview.SelectedItem);
        }

        private void btnNextPage_Click(object sender, RoutedEventArgs e)
        {
            businessLayer.MoveToNextImagePreview();
            lstPreview.ScrollIntoView(lstPreview.SelectedItem);
        }

        private void lstPreview_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A page the user taps becomes the current page; losing the selection while the pages are
            // replaced changes nothing.
            if (lstPreview.SelectedIndex >= 0 && businessLayer.nativePrintSupport.CurrentSelectedPreviewImage != lstPreview.SelectedIndex)
            {
                businessLayer.nativePrintSupport.CurrentSelectedPreviewImage = lstPreview.SelectedIndex;
            }
        }

        /// <summary>
        /// The orientation buttons turn the current page.
        /// </summary>
        private void rbPortrait_Click(object sender, RoutedEventArgs e)
        {
            businessLayer.UpdatePreviewForCurrentOrientation(PageOrientation.Portrait);
        }

        private void rbLandscape_Click(object sender, RoutedEventArgs e)
        {
            businessLayer.UpdatePreviewForCurrentOrientation(PageOrientation.Landscape);
        }
        #endregion EventHandlers
    }
}
