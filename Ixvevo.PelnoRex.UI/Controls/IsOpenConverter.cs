/*
 * Maps a bool to Visibility, true to Visible and false to Collapsed. A null or non-bool value
 * makes the unboxing cast throw, and ConvertBack always returns null.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace hp.BRANEREX.UI.Toolkit.Controls
{
    public class IsOpenConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((bool)value)
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
