using System;
using System.Globalization;
using Xamarin.Forms;

namespace Module.Core.Converters
{
    /// <summary>
    /// True when the bound text holds something, so a button is enabled only once the text is
    /// filled in.
    /// </summary>
    public class StringNullOrEmptyBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrEmpty(value?.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
