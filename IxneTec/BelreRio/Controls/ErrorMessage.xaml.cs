namespace BelreRio.Controls
{
    using BelreRio.CommonControls;
    using System;
    using System.CodeDom.Compiler;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using LorvoVan.Common;

    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public partial class ErrorMessage : UserControl
    {
        private object objSender;
        private YesClicked yesClickedHandler;
        private NoClicked noClickedHandler;

        public event YesClicked Yes_Clicked
        {
            add
            {
                YesClicked yes_Clicked1 = this.yesClickedHandler;
                YesClicked yes_Clicked2;
                do
                {
                    yes_Clicked2 = yes_Clicked1;
                    yes_Clicked1 = System.Threading.Interlocked.CompareExchange<YesClicked>(ref this.yesClickedHandler, (YesClicked)System.Delegate.Combine(yes_Clicked2, value), yes_Clicked2);
                }
                while (yes_Clicked1 != yes_Clicked2);
            }
            remove
            {
                YesClicked yes_Clicked1 = this.yesClickedHandler;
                YesClicked yes_Clicked2;
                do
                {
                    yes_Clicked2 = yes_Clicked1;
                    yes_Clicked1 = System.Threading.Interlocked.CompareExchange<YesClicked>(ref this.yesClickedHandler, (YesClicked)System.Delegate.Remove(yes_Clicked2, value), yes_Clicked2);
                }
                while (yes_Clicked1 != yes_Clicked2);
            }
        }

        public event NoClicked No_Clicked
        {
            add
            {
                NoClicked no_Clicked1 = this.noClickedHandler;
                NoClicked no_Clicked2;
                do
                {
                    no_Clicked2 = no_Clicked1;
                    no_Clicked1 = System.Threading.Interlocked.CompareExchange<NoClicked>(ref this.noClickedHandler, (NoClicked)System.Delegate.Combine(no_Clicked2, value), no_Clicked2);
                }
                while (no_Clicked1 != no_Clicked2);
            }
            remove
            {
                NoClicked no_Clicked1 = this.noClickedHandler;
                NoClicked no_Clicked2;
                do
                {
                    no_Clicked2 = no_Clicked1;
                    no_Clicked1 = System.Threading.Interlocked.CompareExchange<NoClicked>(ref this.noClickedHandler, (NoClicked)System.Delegate.Remove(no_Clicked2, value), no_Clicked2);
                }
                while (no_Clicked1 != no_Clicked2);
            }
        }
        public ErrorMessage()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(this.ErrorMessage_Loaded);
            this.Unloaded += new RoutedEventHandler(this.ErrorMessage_Unloaded);
        }

        private void ErrorMessage_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.InitializeControls();
            }
            catch (Exception exception)
            {
                ExceptionLogger.AppendToLog(exception);
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Focus();
                Common.HandleOkForError(objSender);
                this.Close();
            }
            catch (Exception exception)
            {
                ExceptionLogger.AppendToLog(exception);
            }
        }

        private void InitializeControls()
        {
            try
            {
                if (this.btnNo != null)
                {
                    this.btnNo.Click += new RoutedEventHandler(this.btnNo_Click);
                }
                if (this.btnYes != null)
                {
                    this.btnYes.Click += new RoutedEventHandler(this.btnYes_Click);
                    this.btnYes.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(this.btnYes_LostKeyboardFocus);
                }
                if (this.btnOk != null)
                {
                    this.btnOk.Click += new RoutedEventHandler(this.btnOk_Click);
                    this.btnOk.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(this.btnOk_LostKeyboardFocus);
                }
            }
            catch (Exception exception)
            {
                ExceptionLogger.AppendToLog(exception);
            }
        }

        private void btnYes_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            try
            {
                if (this.btnYes.Visibility == Visibility.Visible)
                {
                    this.btnNo.Focus();
                }
            }
            catch (Exception exception)
            {
                ExceptionLogger.AppendToLog(exception);
            }
        }

        private void ErrorMessage_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.btnNo != null)
                {
                    this.btnNo.Click -= new RoutedEventHandler(this.btnNo_Click);
                }
                if (this.btnYes != null)
                {
                    this.btnYes.Click -= new RoutedEventHandler(this.btnYes_Click);
                    this.btnYes.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(this.btnYes_LostKeyboardFocus);
                }
                if (this.btnOk != null)
                {
                    this.btnOk.Click -= new RoutedEventHandler(this.btnOk_Click);
                    this.btnOk.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(this.btnOk_LostKeyboardFocus);
                }
            }
            catch (Exception exception)
            {
                ExceptionLogger.AppendToLog(exception);
            }
        }

        private void btnOk_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            try
            {
                if (this.btnOk.Visibility == Visibility.Visible)
                {
                    this.btnOk.Focus();
                }
            }
            catch (Exception exception)
            {
                ExceptionLogger.AppendToLog(exception);
            }
        }

        public void btnYes_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (yesClickedHandler != null)
                {
                    yesClickedHandler();
                }
                this.Close();
            }
            catch (Exception exception)
            {
                ExceptionLogger.AppendToLog(exception);
            }
        }

        public void btnNo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (noClickedHandler != null)
                {
                    noClickedHandler();
                }
                this.Close();
            }
            catch (Exception exception)
            {
                ExceptionLogger.AppendToLog(exception);
            }
        }

        public void Open(string Message, object sender)
        {
            try
            {
                if (this.txtMessage != null)
                {
                    this.txtMessage.Text = Message;
                    this.objSender = sender;
                    this.Visibility = Visibility.Visible;
                }
            }
            catch (Exception exception)
            {
                ExceptionLogger.AppendToLog(exception);
            }
        }

        public void Open(string Message, object sender, bool showOkay, bool showCancel)
        {
            try
            {
                if (this.txtMessage != null)
                {
                    this.txtMessage.Text = Message;
                    this.objSender = sender;
                    this.Visibility = Visibility.Visible;
                }
                if (this.btnOk != null)
                {
                    if (showOkay)
                    {
                        this.btnOk.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.btnOk.Visibility = Visibility.Hidden;
                    }
                }
                if (this.btnNo != null)
                {
                    this.btnNo.Visibility = showCancel ? Visibility.Visible : Visibility.Hidden;
                }
            }
            catch (Exception exception)
            {
                ExceptionLogger.AppendToLog(exception);
            }
        }

        public void SetFocusToOkButton()
        {
            if (this.btnOk != null)
            {
                this.btnOk.Visibility = Visibility.Visible;
                this.btnOk.Focus();
            }
        }

        public void SetFocusToNoButton()
        {
            if (this.btnNo != null)
            {
                this.btnNo.Focus();
            }
        }

        public void Open(string Message, string MessageSmall, object sender, bool showOkay, bool showNo, bool showYes)
        {
            try
            {
                if (Message != string.Empty && MessageSmall != string.Empty)
                {
                    this.txtMessage.Margin = new Thickness(0, 20, 0, 0);
                }
                else
                {
                    this.txtMessage.Margin = new Thickness(0, 40, 0, 0);
                }
                if (this.txtMessage != null)
                {
                    this.txtMessage.Text = Message;
                    this.objSender = sender;
                    this.Visibility = Visibility.Visible;
                }
                if (this.txtMessageSmall != null && MessageSmall != string.Empty)
                {
                    this.txtMessageSmall.Visibility = Visibility.Visible;
                    this.txtMessageSmall.Text = MessageSmall;
                }
                else
                {
                    this.txtMessageSmall.Text = string.Empty;
                    this.txtMessageSmall.Visibility = Visibility.Collapsed;
                }
                if (showNo)
                {
                    this.btnNo.Visibility = Visibility.Visible;
                }
                else
                {
                    this.btnNo.Visibility = Visibility.Hidden;
                }
                if (showYes)
                {
                    this.btnYes.Visibility = Visibility.Visible;
                }
                else
                {
                    this.btnYes.Visibility = Visibility.Hidden;
                }
                if (showOkay)
                {
                    this.btnOk.Visibility = Visibility.Visible;
                }
                else
                {
                    this.btnOk.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception exception)
            {
                ExceptionLogger.AppendToLog(exception);
            }
        }

        public void Close()
        {
            this.txtMessage.Text = string.Empty;
            this.txtMessageSmall.Text = string.Empty;
            this.btnNo.Visibility = Visibility.Collapsed;
            this.btnOk.Visibility = Visibility.Collapsed;
            this.btnYes.Visibility = Visibility.Collapsed;
            this.Visibility = Visibility.Collapsed;
        }

        public bool CompareString(string strMessage)
        {
            if (this.txtMessage.Text.Trim() == strMessage.Trim())
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public delegate void NoClicked();

        public delegate void YesClicked();
    }


}
