/*
 * Shows a Calendar on demand and copies the picked day into Date. Init is called when the popup
 * opens and Uninit when it closes, and each Init first runs Uninit. A pick sets Date and then
 * raises the bubbling Close event for an ancestor to handle.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace hp.BRANEREX.UI.Toolkit.Controls
{
    /// <summary>
    /// Date chooser shown in RangePicker's popups. Init puts a calendar on the current Date when
    /// the popup opens and Uninit releases it when the popup closes; picking a day sets Date and
    /// raises Close.
    /// </summary>
    public class DatePicker : UserControl
    {
        /// <summary>
        /// Defaults to today and binds two-way by default, so a binding on Date receives the picked
        /// day without setting Mode.
        /// </summary>
        public static readonly DependencyProperty DateProperty = DependencyProperty.Register
        (
            "Date", typeof(DateTime), typeof(DatePicker),
            new FrameworkPropertyMetadata(DateTime.Today, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
        );

        public static readonly RoutedEvent CloseEvent = EventManager.RegisterRoutedEvent("Close",
          RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DatePicker));

        private Calendar _calendar;

        public DateTime Date
        {
            get { return (DateTime)GetValue(DateProperty); }
            set { SetValue(DateProperty, value); }
        }

        public event RoutedEventHandler Close
        {
            add { AddHandler(CloseEvent, value); }
            remove { RemoveHandler(CloseEvent, value); }
        }

        public void Init()
        {
            Uninit();
            _calendar = new Calendar();
            // SelectedDate is set before the handler is attached at the next line, so opening on
            // the current Date does not raise Close at once.
            _calendar.DisplayDate = Date;
            _calendar.SelectedDate = Date;
            _calendar.SelectedDatesChanged += new EventHandler<System.Windows.Controls.SelectionChangedEventArgs>(Calendar_SelectedDatesChanged);
            Content = _calendar;
        }

        public void Uninit()
        {
            if (_calendar == null) return;
            // Removing a new delegate instance still detaches the handler, because delegates
            // compare by target and method.
            _calendar.SelectedDatesChanged -= new EventHandler<System.Windows.Controls.SelectionChangedEventArgs>(Calendar_SelectedDatesChanged);
            Content = null;
            _calendar = null;
        }

        private void Calendar_SelectedDatesChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // When the selection is cleared, Date stays as it was and Close is not raised.
            if (_calendar.SelectedDate.HasValue)
            {
                Date = _calendar.SelectedDate.Value;
                RaiseEvent(new RoutedEventArgs(CloseEvent, this));
            }
        }
    }
}
