/*
 * Converts a bound value to WPF Visibility: a value whose text parses as the integer zero
 * collapses the element, and any other integer or non-numeric text leaves it visible.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
namespace PublishingManager5.Views {
    /// <summary>
    /// Convert 0 = collapsed, anything else = visible
    /// </summary>
    public class ReverseIntegerToVisibilityConverter : IValueConverter {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            int intValue;
            if (int.TryParse(value.ToString(), out intValue)) {
                if (intValue == 0) {
                    return Visibility.Collapsed;
                } else {
                    return Visibility.Visible;
                }
            }
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            // Converting back yields a bool, true only for Visibility.Visible, rather than an
            // integer.
            return value is Visibility && (Visibility)value == Visibility.Visible;
        }
    }
}
