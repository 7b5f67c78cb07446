/*
 * Lets a group of radio buttons bind to one enum property. Convert reports whether the bound
 * value's name equals the button's parameter; ConvertBack turns a checked button's parameter back
 * into that enum value.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace DalviDor.Dialogs
{
    public class EnumMatchToBooleanConverter : IValueConverter
    {
        /// <summary>
        /// The comparison is on text, ignoring case: an enum value Company with the parameter
        /// "company" gives true. A null value or parameter gives false.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || parameter == null)
                return false;

            string checkValue = value.ToString();
            string targetValue = parameter.ToString();
            return checkValue.Equals(targetValue,
                     StringComparison.InvariantCultureIgnoreCase);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || parameter == null)
                return null;

            // The value must be a bool, as a toggle button's IsChecked sends; any other type
            // throws on this cast.
            bool useValue = (bool)value;
            string targetValue = parameter.ToString();
            // Only a checked button yields an enum value, matched ignoring case as in Convert;
            // unchecking leaves the source as it is.
            if (useValue)
                return Enum.Parse(targetType, targetValue, true);

            return Binding.DoNothing;
        }
    }
}
