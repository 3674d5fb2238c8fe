using System;
using System.Windows;
using System.Windows.Controls;



namespace MivoNo.UserControls.WPF.MessageBox
{
    /// <summary>
    /// Interaction logic for MessageBoxUserControl.xaml
    /// </summary>
    public partial class MessageBoxUserControl : System.Windows.Controls.UserControl
    {
        #region Class Members
        /// <summary>
        /// Object passed to the last Show call; it is handed back as the Source of
        /// OkayButtonClicked.
        /// </summary>
        private object exceptionSender;
        #endregion Class Members

        #region Routed Events
        /// <summary>
        /// Direct routing: only handlers attached to this control see OK clicks. The event does not
        /// bubble to parents.
        /// </summary>
        public static readonly RoutedEvent OkayButtonClickedEvent =
        EventManager.RegisterRoutedEvent("OkayButtonClicked", RoutingStrategy.Direct,
        typeof(RoutedEventHandler), typeof(MessageBoxUserControl));

        /// <summary>
        /// This event is raised when the OK button is clicked
        /// </summary>
        public event RoutedEventHandler OkayButtonClicked
        {
            add { AddHandler(OkayButtonClickedEvent, value); }
            remove { RemoveHandler(OkayButtonClickedEvent, value); }
        }
        #endregion Routed Events

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public MessageBoxUserControl()
        {
            InitializeComponent();
            // Click wiring follows Loaded and Unloaded, so the OK handler is attached only while
            // the control is in the tree, and each Loaded is balanced by an Unloaded.
            this.Loaded += new RoutedEventHandler(MessageBoxUserControl_Loaded);
            this.Unloaded += new RoutedEventHandler(MessageBoxUserControl_Unloaded);
        }
        /// <summary>
        /// Unloaded EventHandler
        /// Is Raised when the User control is Unloaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MessageBoxUserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            SetHandles(false);
        }
        /// <summary>
        /// Loaded EventHandler
        /// Is Raised when the User Control is Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MessageBoxUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SetHandles(true);
        }
        #endregion Constructor

        #region EventHandlers
        /// <summary>
        /// Click EventHandler of OK button
        /// Is Raised when the OK button is clciked
        /// It calls the Close Method and raises the roted event OkayButtonClick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The box is hidden before the event is raised, so a handler that calls Show again
            // leaves it visible with the new text.
            this.Close();
            RoutedEventArgs newEventArgs = new RoutedEventArgs(OkayButtonClickedEvent, this.exceptionSender);
            RaiseEvent(newEventArgs);
        }
        #endregion EventHandlers

        #region Methods
        /// <summary>
        /// This method sets the hanlers for the events
        /// </summary>
        /// <param name="setHandles"></param>
        private void SetHandles(bool setHandles)
        {
            if (setHandles)
            {
                this.btnOk.Click += new RoutedEventHandler(btnOk_Click);
            }
            else
            {
                // Removing a new delegate works because delegates to the same method on the same
                // instance compare equal.
                this.btnOk.Click -= new RoutedEventHandler(btnOk_Click);
            }

        }
        /// <summary>
        /// To show the message
        /// Displays the message di
        /// </summary>
        /// <param name="message"></param>
        /// <param name="sender"></param>
        internal void Show(string message, object sender)
        {
            this.txtMessage.Text = message;
            this.exceptionSender = sender;
            this.Visibility = System.Windows.Visibility.Visible;
            // The two-argument Show always gives an OK-only box.
            SetControlButtonVisibility(false, false);
        }
        /// <summary>
        /// To show the message
        /// Displays the message di
        /// </summary>
        /// <param name="exception"></param>
        /// <param name="sender"></param>
        internal void Show(Exception exception, object sender)
        {
            this.txtMessage.Text = exception.Message;
            this.exceptionSender = sender;
            this.Visibility = System.Windows.Visibility.Visible;
            SetControlButtonVisibility(false, false);
        }
        /// <summary>
        /// To show the message
        /// Displays the message di
        /// </summary>
        /// <param name="message"></param>
        /// <param name="sender"></param>
        internal void Show(string message, object sender, bool isYesNoDialog, bool allowNegation)
        {
            this.txtMessage.Text = message;
            this.exceptionSender = sender;
            this.Visibility = System.Windows.Visibility.Visible;
            SetControlButtonVisibility(isYesNoDialog, allowNegation);
        }
        /// <summary>
        /// To show the message
        /// Displays the message di
        /// </summary>
        /// <param name="exception"></param>
        /// <param name="sender"></param>
        internal void Show(Exception exception, object sender, bool isYesNoDialog, bool allowNegation)
        {
            this.txtMessage.Text = exception.Message;
            this.exceptionSender = sender;
            this.Visibility = System.Windows.Visibility.Visible;
            SetControlButtonVisibility(isYesNoDialog, allowNegation);
        }
        /// <summary>
        /// Sets the control box visibility of the button on message bo
        /// </summary>
        /// <param name="isYesNoDialog"></param>
        /// <param name="allowNegation"></param>
        private void SetControlButtonVisibility(bool isYesNoDialog, bool allowNegation)
        {
            // In OK mode, Yes and No are always collapsed. In Yes/No mode, OK is collapsed and Yes
            // is shown. No is made visible only when allowNegation is set; otherwise it is
            // collapsed.
            if (!isYesNoDialog)
            {
                btnOk.Visibility = System.Windows.Visibility.Visible;
                if (allowNegation)
                {

                }
                btnNo.Visibility = System.Windows.Visibility.Collapsed;
                btnYes.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                btnOk.Visibility = System.Windows.Visibility.Collapsed;
                btnYes.Visibility = System.Windows.Visibility.Visible;
                if (allowNegation)
                {
                    btnNo.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    btnNo.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// This method hides the entire control
        /// </summary>
        private void Close()
        {
            // Hidden rather than Collapsed, so the overlay keeps its layout space.
            this.Visibility = System.Windows.Visibility.Hidden;
        }
        #endregion Metho
    }
}
