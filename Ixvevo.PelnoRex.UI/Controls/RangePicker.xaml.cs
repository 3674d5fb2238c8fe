/*
 * Code-behind for a begin/end date range control. Each date has a popup placed against its own
 * element, BeginSP or EndSP. The show handlers open a popup and Init its picker, the picker close
 * handlers set IsOpen to false, and the popup Closed handlers Uninit the picker. BeginDate and
 * EndDate default to today and snap back to today when set to DateTime(1,1,1). MakeDatePretty
 * formats a date for display.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using hp.BRANEREX.UI.Toolkit.Controls;
using System.Windows.Data;

namespace hp.BRANEREX.UI.Toolkit.Controls
{
    public partial class RangePicker : UserControl
    {
        public RangePicker()
        {
            InitializeComponent();
            BeginDatePopup.PlacementTarget = BeginSP;
            EndDatePopup.PlacementTarget = EndSP;
        }

        private void HandleShowStartDatePicker(object sender, EventArgs e)
        {
            BeginDatePopup.IsOpen = true;
            BeginDatePicker.Init();
        }

        private void HandleShowEndDatePicker(object sender, EventArgs e)
        {
            EndDatePopup.IsOpen = true;
            EndDatePicker.Init();
        }

        public void HandleBeginDatePopupClosed(object sender, EventArgs e)
        {
            BeginDatePicker.Uninit();
        }

        public void HandleEndDatePopupClosed(object sender, EventArgs e)
        {
            EndDatePicker.Uninit();
        }

        public void HandleBeginPickerClose(object sender, RoutedEventArgs e)
        {
            BeginDatePopup.IsOpen = false;
        }

        public void HandleEndPickerClose(object sender, RoutedEventArgs e)
        {
            EndDatePopup.IsOpen = false;
        }

        /// <summary>
        /// The default is captured once when this static field initializes, so it is the date on
        /// which the type was first loaded, not the date of each new control.
        /// </summary>
        public static readonly DependencyProperty BeginDateProperty = DependencyProperty.Register
        (
             "BeginDate", typeof(DateTime), typeof(RangePicker),
            new PropertyMetadata(DateTime.Today, OnBeginDateChanged)
        );

        public DateTime BeginDate
        {
            get
            {
                return (DateTime)GetValue(BeginDateProperty);
            }
            set
            {
                SetValue(BeginDateProperty, value);
            }
        }

        private static void OnBeginDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RangePicker RPUC = d as RangePicker;
            // DateTime(1,1,1) equals default(DateTime), the value an unset date produces.
            // Resetting to today re-enters this callback with a value that no longer matches, so
            // it stops there.
            if (RPUC.BeginDate.Equals(new DateTime(1, 1, 1)))
            {
                RPUC.BeginDate = DateTime.Today;
            }
        }   

        public static readonly DependencyProperty EndDateProperty = DependencyProperty.Register
        (
             "EndDate", typeof(DateTime), typeof(RangePicker),
            new PropertyMetadata(DateTime.Today, OnEndDateChanged)
        );

        public DateTime EndDate
        {
            get
            {
                return (DateTime)GetValue(EndDateProperty);
            }
            set
            {
                SetValue(EndDateProperty, value);
            }
        }

        private static void OnEndDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RangePicker RPUC = d as RangePicker;
            if (RPUC.EndDate.Equals(new DateTime(1, 1, 1)))
            {
                RPUC.EndDate = DateTime.Today;
            }
        }
    }

    [ValueConversion(typeof(DateTime), typeof(String))]
    public class MakeDatePretty : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ToShortDateString formats with the thread's current culture, not the culture
            // argument passed to the converter.
            return ((DateTime)value).ToShortDateString();
        }

        public object ConvertBack(object value, Type typeTarget, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
