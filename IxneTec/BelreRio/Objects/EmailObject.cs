/*
 * A list box item whose template check box mirrors its selection in both directions: checking the
 * box selects the item, and selecting the item checks the box. The template parts are looked up on
 * Loaded, after the template has been applied, and the four handlers are attached then and
 * detached on Unloaded. The two handlers do not keep triggering each other, because Checked and
 * Selected fire only when the value actually changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace BelreRio.Objects
{
    public class EmailObject : ListBoxItem
    {
       /// <summary>
       /// This field is public but stays null until the item has loaded.
       /// </summary>
       public CheckBox _chbSendAttachment;
        private Grid _grdMain;
        public EmailObject()
        {
            // FindResource throws if no ListBoxItemStyle resource is reachable from this element
            // or the application.
            Style = this.FindResource("ListBoxItemStyle") as Style;
            this.Loaded += new RoutedEventHandler(EmailObject_Loaded);
            this.Unloaded += new RoutedEventHandler(EmailObject_Unloaded);
        }

        private void EmailObject_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeControls();
        }

        private void EmailObject_Unloaded(object sender, RoutedEventArgs e)
        {
            SetHandles(false);
        }
      /// <summary>
      /// Method to Intialize the Template controls
      /// </summary>
        private void InitializeControls()
        {
            this.Focusable = false;
            _grdMain = this.Template.FindName("grdMain", this) as Grid;
            // If the template has no part named chbSendAttachment, this field stays null and
            // SetHandles throws NullReferenceException.
            _chbSendAttachment = this.Template.FindName("chbSendAttachment", this) as CheckBox;
            SetHandles(true);
        }

        private void _chbSendAttachment_Unchecked(object sender, RoutedEventArgs e)
        {
            IsSelected = false;
        }

        private void _chbSendAttachment_Checked(object sender, RoutedEventArgs e)
        {
            IsSelected = true;
        }
        #region Event Handlers

        /// <summary>
        /// Removing a handler with a new delegate works because delegates compare equal by target
        /// and method; a Loaded after an Unloaded runs InitializeControls again and re-attaches the
        /// handlers.
        /// </summary>
        private void SetHandles(bool ToSetHandle)
        {
            if (ToSetHandle)
            {

                _chbSendAttachment.Checked += new RoutedEventHandler(_chbSendAttachment_Checked);
                _chbSendAttachment.Unchecked += new RoutedEventHandler(_chbSendAttachment_Unchecked);
               this.Selected += new RoutedEventHandler(EmailObject_Selected);
                this.Unselected += new RoutedEventHandler(EmailObject_Unselected);
             
            }
            else
            {
                _chbSendAttachment.Checked -= new RoutedEventHandler(_chbSendAttachment_Checked);
                _chbSendAttachment.Unchecked -= new RoutedEventHandler(_chbSendAttachment_Unchecked);
                this.Selected -= new RoutedEventHandler(EmailObject_Selected);
                this.Unselected -= new RoutedEventHandler(EmailObject_Unselected);
             
            }
        }

        private void EmailObject_Unselected(object sender, RoutedEventArgs e)
        {
            _chbSendAttachment.IsChecked = false;
        }

        private void EmailObject_Selected(object sender, RoutedEventArgs e)
        {
            this._chbSendAttachment.IsChecked = true;
        }
        #endregion
    }
}
