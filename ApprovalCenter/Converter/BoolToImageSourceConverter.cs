/*
 * Binding converter that picks a checkbox image file name from a truth value. Converting back
 * throws NotSupportedException.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ApprovalCenter.Converter
{
    public class BoolToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Convert.ToBoolean maps null to false and parses strings such as "True", so a null
            // value gives the unchecked image.
            if (System.Convert.ToBoolean(value))
                return "checkbox.png";
            else
                return "uncheckbox.png";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
