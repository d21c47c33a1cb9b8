using System;
using System.Globalization;
using Xamarin.Forms;

namespace Module.Core.Converters
{
    /// <summary>
    /// True when the bound value, as text, equals the parameter, for example a step number
    /// against ConverterParameter=2.
    /// </summary>
    public class ValueEqualsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value?.ToString() == parameter?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
