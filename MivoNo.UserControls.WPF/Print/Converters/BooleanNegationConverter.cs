/*
 * Inverts a boolean for WPF bindings and can be written inline in XAML as a markup extension;
 * ProvideValue returns a separate converter kept in the extension's own field. Non-bool input,
 * including null, converts to null, and ConvertBack throws, so only one-way bindings work.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Globalization;
using System.Printing;

namespace MivoNo.UserControls.WPF.Print.Converters
{
    public class BooleanNegationConverter : MarkupExtension, IValueConverter
    {
        BooleanNegationConverter converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (converter == null)
            {
                converter = new BooleanNegationConverter();
            }
            return converter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool ? (object)!(bool)value : null;
        }
        
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
