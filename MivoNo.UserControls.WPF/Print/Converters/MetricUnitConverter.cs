/*
 * Formats the pixel size of a printable area for a multi-binding as "(width x height unit)", in
 * millimetres in metric regions and inches elsewhere, with the unit text taken from application
 * resources. values holds height, width, the chosen page size name and a list of page sizes that
 * force inches even in metric regions; any other input yields an empty string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Printing;
using System.Windows;
using System.Windows.Markup;

namespace MivoNo.UserControls.WPF.Print.Converters
{
    public class MetricUnitConverter : MarkupExtension, IMultiValueConverter
    {
        MetricUnitConverter converter;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if(converter == null)
            {
                converter = new MetricUnitConverter();
            }
            return converter;
        }
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            double areaHeight = 0;
            double areaWidth = 0;
            string imageSize = string.Empty;
            double unit = 0;
            string metricString = string.Empty;
            // Once these type checks pass, values[3] is read as well, so the binding must supply
            // at least four values.
            if (values[0] is double && values[1] is double && values[2] is PageMediaSizeName)
            {
                areaHeight = System.Convert.ToDouble(values[0]);
                areaWidth = System.Convert.ToDouble(values[1]);
                imageSize = (values[2]).ToString().ToUpperInvariant();
                RegionInfo regionInfo = new RegionInfo(CultureInfo.CurrentCulture.LCID);
                string unitString = string.Empty;
                if (regionInfo.IsMetric)
                {
                    // WPF uses 96 units per inch, about 3.779 per millimetre, so a 377.9-unit side
                    // shows as 100 mm.
                    unit = 3.779;
                    unitString = Application.Current.FindResource("str_Millimeter").ToString();
                }
                else
                {
                    unit = 96;
                    unitString = Application.Current.FindResource("str_Inches").ToString();
                }
                // A chosen size whose name appears in this list is shown in inches even in a
                // metric region; names are matched as upper-cased strings.
                if (values[3] is List<PageMediaSize> && regionInfo.IsMetric)
                {
                    List<PageMediaSize> pMSize = values[3] as List<PageMediaSize>;
                    foreach (PageMediaSize item in pMSize)
                    {
                        if ((item.PageMediaSizeName.Value).ToString().ToUpperInvariant() == imageSize)
                        {
                            unit = 96;
                            unitString = Application.Current.FindResource("str_Inches").ToString();
                            break;
                        }
                    }

                }
                if (unit != 0)
                {
                    // Values round to one decimal with ties to even and print with the current
                    // culture's decimal separator; 816 by 1056 units at 96 per inch give "8.5 x
                    // 11", width first.
                    double row2 = Math.Round(areaHeight / unit,1, MidpointRounding.ToEven);
                    double col2 = Math.Round(areaWidth / unit, 1, MidpointRounding.ToEven);
                    metricString = "(" + metricString + col2.ToString() + " x " + row2.ToString() + " " + unitString + ")";
                }
            }
            return metricString;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
