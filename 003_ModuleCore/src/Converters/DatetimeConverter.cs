using System;
using System.Globalization;
using Xamarin.Forms;

namespace Module.Core.Converters
{
    /// <summary>
    /// Writes a date with the format given as the parameter, for example 'ddd,dd MMM yy'.
    /// </summary>
    public class DatetimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime date)
            {
                return date.ToString(parameter as string, culture);
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
