/*
 * Provides one-way binding converters that turn an item's index into a flag for its position in a
 * list.
 */
using System;
using System.Linq.Expressions;
using Xamarin.Forms;
using System.Globalization;
using DriverApp.ViewModels;

namespace DriverApp.UI
{
    public class FirstItemConverter : IValueConverter
    {
        public FirstItemConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // True only for index 0. The value must be a boxed int or the cast throws.
            return (int)value == 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class MiddleItemConverter : IValueConverter
    {
        public MiddleItemConverter(int total)
        {
            _total = total;
        }

        private int _total;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // True only for indexes strictly between the first and the last. With a total of 5,
            // indexes 1 to 3 give true and 0 and 4 give false. A total of 2 or less has no middle.
            return (int)value > 0 && (int)value < _total - 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
