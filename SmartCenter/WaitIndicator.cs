namespace hp.SmartCenter
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Busy indicator of the control window, shown while a view is being prepared.
    /// </summary>
    public class WaitIndicator : ProgressBar
    {
        public WaitIndicator()
        {
            Visibility = Visibility.Collapsed;
        }

        public void StartAnimation()
        {
            IsIndeterminate = true;
            Visibility = Visibility.Visible;
        }

        public void StopAnimation()
        {
            IsIndeterminate = false;
            Visibility = Visibility.Collapsed;
        }
    }
}
