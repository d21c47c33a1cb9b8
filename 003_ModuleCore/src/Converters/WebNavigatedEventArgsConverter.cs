using System;
using System.Globalization;
using Xamarin.Forms;

namespace Module.Core.Converters
{
    /// <summary>
    /// Hands the address a web view has loaded to a command that takes a string url.
    /// </summary>
    public class WebNavigatedEventArgsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as WebNavigatedEventArgs)?.Url;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
