using System;
using System.Globalization;
using Xamarin.Forms;

namespace Module.Core.Converters
{
    /// <summary>
    /// Formats an amount as money in the culture named by the parameter, for example "id-ID";
    /// with no parameter the current culture is used.
    /// </summary>
    public class CurrencyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return string.Empty;

            var format = parameter is string name && !string.IsNullOrEmpty(name)
                ? new CultureInfo(name)
                : culture;

            return System.Convert.ToDecimal(value, CultureInfo.InvariantCulture).ToString("C", format);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
